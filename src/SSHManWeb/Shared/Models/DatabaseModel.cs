/*
 * Defines flat records for certificate approval policies, admin change logs, certificate access
 * requests and group-policy change requests, each built from richer request or policy models.
 * DBAADGroupFullPolicyModel breaks one AADGroupPolicyModel into a group-policy record plus lists
 * of approval-policy, ACL, endpoint and Linux principal records. Each of those records carries the
 * tenant id and the group policy's PolicyId. Collections in the source models become comma-joined
 * strings, as in DefaultExtensions and EndpointsGrantedAccess. DBAccessRequestModel records a
 * certificate request, its approval state and any issued certificate, with constructors for a new
 * request, an additional certificate under an earlier approval, and a plain copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// One approval policy under a parent policy; ParentPolicyId holds the enclosing group policy's
    /// PolicyId.
    /// </summary>
    public class DBApprovalPolicyModel
    {

        /// <summary>
        /// A fresh GUID string is only the default for new instances; every non-empty constructor
        /// overwrites it with the source's PolicyId.
        /// </summary>
        [Required]
        [Key]
        public string PolicyId { get; set; } = Guid.NewGuid().ToString();
        public DBApprovalPolicyModel() { }
        /// <summary>
        /// Copies all six properties, including PolicyId, so the copy keeps the identity of the
        /// policy it came from.
        /// </summary>
        public DBApprovalPolicyModel(DBApprovalPolicyModel previousPolicy)
        {
            PolicyName = previousPolicy.PolicyName;
            DefaultExtensions = previousPolicy.DefaultExtensions;
            MaxCertLength = previousPolicy.MaxCertLength;
            ParentPolicyId = previousPolicy.ParentPolicyId;
            PolicyId = previousPolicy.PolicyId;
            TenantId = previousPolicy.TenantId;
        }

        /// <summary>
        /// Maps an AAD group approval policy, e.g. DefaultExtensions ["x","y"] becomes "x,y". When
        /// the source list is null, DefaultExtensions stays null rather than becoming an empty
        /// string.
        /// </summary>
        public DBApprovalPolicyModel(AADGroupApprovalPolicyModel previousPolicy, string parentID, string teantId)
        {

            ParentPolicyId = parentID;
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            if (previousPolicy.DefaultExtensions != null)
            {
                DefaultExtensions = string.Join<string>(',', previousPolicy.DefaultExtensions);
            }
            MaxCertLength = previousPolicy.MaxCertLength;
            TenantId = teantId;
        }

        /// <summary>
        /// Same mapping as the AAD group overload, for the Azure approval policy type.
        /// </summary>
        public DBApprovalPolicyModel(AzureApprovalPolicyModel previousPolicy, string parentID, string teantId)
        {

            ParentPolicyId = parentID;
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            if (previousPolicy.DefaultExtensions != null)
            {
                DefaultExtensions = string.Join<string>(',', previousPolicy.DefaultExtensions);
            }

            MaxCertLength = previousPolicy.MaxCertLength;
            TenantId = teantId;
        }

        public string PolicyName { get; set; }
        [Required]
        public string ParentPolicyId { get; set; }
        [Required]
        public string TenantId { get; set; }
        /// <summary>
        /// Comma-separated list produced by the converting constructors; it is not split back
        /// anywhere in this file.
        /// </summary>
        public string DefaultExtensions { get; set; }
        [Required]
        public int MaxCertLength { get; set; }
    }
    /// <summary>
    /// Bundles one group policy with every child record derived from it, so the whole policy can be
    /// handled as one unit.
    /// </summary>
    public class DBAADGroupFullPolicyModel
    {
        public DBAADGroupFullPolicyModel() { }
        /// <summary>
        /// Rejects a blank tenant id first, then a null policy, before any record is built. After
        /// that, policy.Policies, policy.Owners and policy.Endpoints are enumerated without null
        /// checks, so each must be non-null.
        /// </summary>
        public DBAADGroupFullPolicyModel(AADGroupPolicyModel policy, string tenantId)
        {
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                throw new ArgumentNullException("Tenant id cannot be empty");
            }

            if (policy == null)
            {
                throw new ArgumentNullException("AAD Group policy cannot be empty");
            }

            // The group record takes its PolicyId from the source, and every child record below
            // points back to that id.
            dBAADGroupPolicy = new DBAADGroupPolicyModel(policy, tenantId);
            // Each approval policy becomes one record whose ParentPolicyId is the group's
            // PolicyId. Its member lists then become ACL and principal records tagged with both
            // the approval and group ids.
            foreach (AADGroupApprovalPolicyModel approvalPolicy in policy.Policies)
            {
                AADGroupApprovalPolicies.Add(new DBApprovalPolicyModel(approvalPolicy, policy.PolicyId, tenantId));
                // The role string separates the ACL kinds in one list. For example, two
                // auto-approval groups plus one approver produce three ACL records sharing this
                // approval policy's id, with roles "AutoApproved", "AutoApproved" and "Approver".
                if (approvalPolicy.AutoApprovalAADRequirenments != null)
                {
                    foreach (AADObjectModel obj in approvalPolicy.AutoApprovalAADRequirenments)
                    {

                        PolicyACLs.Add(new DBPolicyACLsModel(obj, tenantId, "AutoApproved", approvalPolicy.PolicyId, policy.PolicyId, "HybridPolicy"));
                    }
                }
                if (approvalPolicy.ManualApprovalAADRequirenments != null)
                {
                    foreach (AADObjectModel obj in approvalPolicy.ManualApprovalAADRequirenments)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(obj, tenantId, "ManualApproved", approvalPolicy.PolicyId, policy.PolicyId, "HybridPolicy"));
                    }
                }
                if (approvalPolicy.Approvers != null)
                {
                    foreach (AADObjectModel obj in approvalPolicy.Approvers)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(obj, tenantId, "Approver", approvalPolicy.PolicyId, policy.PolicyId, "HybridPolicy"));
                    }
                }
                // Each allowed Linux principal becomes its own record, scoped to this approval
                // policy and its group.
                if (approvalPolicy.ValidPrincipals != null)
                {
                    foreach (LinuxPrincipalModel princ in approvalPolicy.ValidPrincipals)
                    {
                        LinuxPrincipals.Add(new DBLinuxPrincipalModel(princ, tenantId, approvalPolicy.PolicyId, policy.PolicyId, "HybridPolicy"));
                    }
                }
            }
            // Owners belong to the group policy itself, so the group PolicyId is passed for both
            // the policy and parent ids.
            foreach (AADObjectModel obj in policy.Owners)
            {
                PolicyACLs.Add(new DBPolicyACLsModel(obj, tenantId, "Owner", policy.PolicyId, policy.PolicyId, "HybridPolicy"));
            }
            // One endpoint record per endpoint string; the last argument is passed as null.
            foreach (string endpoint in policy.Endpoints)
            {
                Endpoints.Add(new DBEndpointModel(endpoint, tenantId, policy.PolicyId, "HybridPolicy", null));
            }

        }
        [Required]
        public DBAADGroupPolicyModel dBAADGroupPolicy { get; set; }

        /// <summary>
        /// The lists start empty so the constructor can Add straight away, and the parameterless
        /// constructor yields empty lists, not nulls.
        /// </summary>
        public List<DBApprovalPolicyModel> AADGroupApprovalPolicies { get; set; } = new List<DBApprovalPolicyModel>();
        public List<DBPolicyACLsModel> PolicyACLs { get; set; } = new List<DBPolicyACLsModel>();
        public List<DBEndpointModel> Endpoints { get; set; } = new List<DBEndpointModel>();
        public List<DBLinuxPrincipalModel> LinuxPrincipals { get; set; } = new List<DBLinuxPrincipalModel>();
    }
    /// <summary>
    /// The group policy's own settings, without its approval policies, ACLs, endpoints or
    /// principals.
    /// </summary>
    public class DBAADGroupPolicyModel
    {
        [Key]
        [Required]
        public string PolicyId { get; set; } = Guid.NewGuid().ToString();
        public DBAADGroupPolicyModel()
        {

        }

        /// <summary>
        /// Copies the source's PolicyId over the default GUID and takes the tenant from the caller,
        /// not from the source.
        /// </summary>
        public DBAADGroupPolicyModel(AADGroupPolicyModel previousPolicy, string tenantId)
        {
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            NotificationEmail = previousPolicy.NotificationEmail;
            CAPublicKey = previousPolicy.CAPublicKey;
            CertificateType = previousPolicy.CertificateType;
            TenantID = tenantId;
            SubscriptionID = previousPolicy.SubscriptionID;
        }

        [Required]
        public string PolicyName { get; set; }
        /// <summary>
        /// Validation rejects a missing value and any value that fails the email format check.
        /// </summary>
        [Required]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        public string NotificationEmail { get; set; }
        public string CAPublicKey { get; set; }
        public string CertificateType { get; set; }
        [Required]
        public string TenantID { get; set; }

        [Required]
        public string SubscriptionID { get; set; }
    }

    /// <summary>
    /// Records one administrative change as requester plus new and, optionally, old values as
    /// strings.
    /// </summary>
    public class DBAdminChanges
    {
        /// <summary>
        /// ChangeID and DateRequested are filled at construction, with the date in UTC.
        /// </summary>
        [Key]
        [Required]
        public string ChangeID { get; set; } = Guid.NewGuid().ToString();
        public DateTime DateRequested { get; set; } = DateTime.UtcNow;
        public DBAdminChanges() { }
        public DBAdminChanges(string requester, string newValues)
        {
            Requester = requester;
            NewValues = newValues;

        }

        /// <summary>
        /// Chains to the two-argument constructor, then adds OldValues. Through the other
        /// constructors OldValues stays null.
        /// </summary>
        public DBAdminChanges(string requester, string newValues, string oldValues) : this(requester, newValues)
        {
            OldValues = oldValues;
        }
        public string Requester { get; set; }
        public string OldValues { get; set; }
        public string NewValues { get; set; }
    }

    /// <summary>
    /// One certificate access request, which later holds its approval decision and any issued
    /// certificate; JSON names match the property names.
    /// </summary>
    public class DBAccessRequestModel
    {

        [Required]
        [Key]
        [JsonPropertyName("RequestId")]
        public string RequestId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Set at construction. The first two constructors keep this new time; the copy constructor
        /// replaces it with the old request's date.
        /// </summary>
        [Required]
        [JsonPropertyName("RequestDate")]
        public DateTime RequestDate { get; set; } = DateTime.UtcNow;
        public DBAccessRequestModel() { }

        /// <summary>
        /// Builds the record for a new request. Approval fields are filled only when AccessStatus
        /// equals "AutoApproved", ignoring case. Otherwise ExpiryTime, Approver, DateApproved and
        /// Approved stay null.
        /// </summary>
        public DBAccessRequestModel(InternalCertAccessResponseModel certAccessResponse, UserInfoFromClaimsModel userInfoFromClaims, CertAccessRequestModel certRequest, bool aditionalCert)
        {

            RequestId = certAccessResponse.RequestId;
            TenantId = userInfoFromClaims.TenantId;
            RequestorFriendlyName = userInfoFromClaims.UserName;
            RequestorOId = userInfoFromClaims.UserGuid;
            LinuxPrincipal = certRequest.LinuxPrincipal;
            Sudo = certAccessResponse.Sudo;
            EndpointsRequested = certRequest.Endpoint;
            // Endpoints the response grants are stored comma-joined, e.g. ["a","b"] becomes "a,b",
            // while EndpointsRequested keeps the request's own string.
            EndpointsGrantedAccess = string.Join(',', certAccessResponse.Endpoints);
            GrandparentPolicyID = certAccessResponse.GrandParentPolicyID;
            ParentPolicyID = certAccessResponse.ParentPolicyID;
            PolicyName = certAccessResponse.PolicyName;
            PolicyType = certAccessResponse.PolicyType;
            HoursRequested = certRequest.CertLength;
            AditionalCert = aditionalCert;

            // Expiry counts from now, e.g. CertLength 8 at 10:00 UTC gives ExpiryTime 18:00 UTC.
            // Approver is set to the literal "AutoApproved" as the approval source.
            if (certAccessResponse.AccessStatus.Equals("AutoApproved", StringComparison.InvariantCultureIgnoreCase))
            {
                ExpiryTime = DateTime.UtcNow.AddHours(certRequest.CertLength);
                Approver = "AutoApproved";
                DateApproved = DateTime.UtcNow;
                Approved = true;
                // Certificate, serial number and the user's public key are stored together only
                // when a non-blank certificate came back.
                if (!string.IsNullOrWhiteSpace(certAccessResponse.Certificate))
                {
                    Certificate = certAccessResponse.Certificate;
                    CertificateSerialNumber = certAccessResponse.SerialNumber;
                    UserPublicKey = certRequest.UserPublicKey;
                }

            }
        }

        /// <summary>
        /// Builds the record for an additional certificate under an earlier approval. Expiry,
        /// approver and approval date come from oldRequest, so this record does not extend the
        /// approval window even though HoursRequested reflects the new request.
        /// </summary>
        public DBAccessRequestModel(DBAccessRequestModel oldRequest, InternalCertAccessResponseModel certAccessResponse, UserInfoFromClaimsModel userInfoFromClaims, CertAccessRequestModel certRequest)
        {
            RequestId = certAccessResponse.RequestId;
            TenantId = userInfoFromClaims.TenantId;
            RequestorFriendlyName = userInfoFromClaims.UserName;
            RequestorOId = userInfoFromClaims.UserGuid;
            LinuxPrincipal = certRequest.LinuxPrincipal;
            Sudo = certAccessResponse.Sudo;
            EndpointsRequested = certRequest.Endpoint;
            EndpointsGrantedAccess = string.Join(',', certAccessResponse.Endpoints);
            GrandparentPolicyID = certAccessResponse.GrandParentPolicyID;
            ParentPolicyID = certAccessResponse.ParentPolicyID;
            PolicyName = certAccessResponse.PolicyName;
            PolicyType = certAccessResponse.PolicyType;
            HoursRequested = certRequest.CertLength;
            ExpiryTime = oldRequest.ExpiryTime;
            Approver = oldRequest.Approver;
            DateApproved = oldRequest.DateApproved;
            // Approved and AditionalCert are forced to true here whatever oldRequest held.
            Approved = true;
            if (!string.IsNullOrWhiteSpace(certAccessResponse.Certificate))
            {
                Certificate = certAccessResponse.Certificate;
                CertificateSerialNumber = certAccessResponse.SerialNumber;
                UserPublicKey = certRequest.UserPublicKey;
            }
            AditionalCert = true;
        }

        /// <summary>
        /// Copies every property, including RequestId and RequestDate, so the copy is
        /// indistinguishable from the original.
        /// </summary>
        public DBAccessRequestModel(DBAccessRequestModel oldRequest) {
            RequestId = oldRequest.RequestId;
            TenantId = oldRequest.TenantId;
            RequestDate = oldRequest.RequestDate;
            RequestorFriendlyName = oldRequest.RequestorFriendlyName;
            RequestorOId = oldRequest.RequestorOId;
            LinuxPrincipal = oldRequest.LinuxPrincipal;
            Sudo = oldRequest.Sudo;
            EndpointsRequested = oldRequest.EndpointsRequested;
            EndpointsGrantedAccess = oldRequest.EndpointsGrantedAccess;
            GrandparentPolicyID = oldRequest.GrandparentPolicyID;
            ParentPolicyID = oldRequest.ParentPolicyID;
            PolicyName = oldRequest.PolicyName;
            PolicyType = oldRequest.PolicyType;
            HoursRequested = oldRequest.HoursRequested;
            AditionalCert = oldRequest.AditionalCert;
            ExpiryTime = oldRequest.ExpiryTime;
            Approver = oldRequest.Approver;
            Certificate = oldRequest.Certificate;
            UserPublicKey = oldRequest.UserPublicKey;
            CertificateSerialNumber = oldRequest.CertificateSerialNumber;
            DateApproved = oldRequest.DateApproved;
            Approved = oldRequest.Approved;
        }

        /// <summary>
        /// An overload taking this type, called directly, not an override of object.Equals. Two
        /// requests match when endpoint string, Linux principal, parent and grandparent policy, and
        /// tenant match, using ordinal, case-sensitive string comparison. Requester, sudo, dates
        /// and approval state are ignored.
        /// </summary>
        public bool Equals(DBAccessRequestModel other)
        {
            if (other == null)
            {
                return false;
            }
            return this.EndpointsRequested == other.EndpointsRequested
                && this.LinuxPrincipal == other.LinuxPrincipal
                && this.ParentPolicyID == other.ParentPolicyID
                && this.TenantId == other.TenantId
                && this.GrandparentPolicyID == other.GrandparentPolicyID;


        }

        [Required]
        [JsonPropertyName("TenantId")]
        public string TenantId { get; set; }
        [Required]
        [JsonPropertyName("RequestorFriendlyName")]
        public string RequestorFriendlyName { get; set; }
        [Required]
        [JsonPropertyName("RequestorOId")]
        public string RequestorOId { get; set; }
        [Required]
        [JsonPropertyName("LinuxPrincipal")]
        public string LinuxPrincipal { get; set; }
        [Required]
        [JsonPropertyName("Sudo")]
        public bool Sudo { get; set; }
        [JsonPropertyName("EndpointsRequested")]
        public string EndpointsRequested { get; set; }
        [JsonPropertyName("EndpointsGrantedAccess")]
        public string EndpointsGrantedAccess { get; set; }
        [Required]
        [JsonPropertyName("GrandparentPolicyID")]
        public string GrandparentPolicyID { get; set; }
        [Required]
        [JsonPropertyName("ParentPolicyID")]
        public string ParentPolicyID { get; set; }
        [Required]
        [JsonPropertyName("PolicyName")]
        public string PolicyName { get; set; }
        [Required]
        [JsonPropertyName("PolicyType")]
        public string PolicyType { get; set; }
        [Required]
        [JsonPropertyName("HoursRequested")]
        public int HoursRequested { get; set; }
        /// <summary>
        /// True for records made by the additional-certificate constructor; in the first
        /// constructor it comes from the caller.
        /// </summary>
        [JsonPropertyName("AditionalCert")]
        public Boolean AditionalCert { get; set; }
        /// <summary>
        /// Null until approved; when set it is a UTC time.
        /// </summary>
        [JsonPropertyName("ExpiryTime")]
        public DateTime? ExpiryTime { get; set; }
        [JsonPropertyName("Approver")]
        public string? Approver { get; set; }
        [JsonPropertyName("Certificate")]
        public string? Certificate { get; set; }
        [JsonPropertyName("UserPublicKey")]
        public string? UserPublicKey { get; set; }
        /// <summary>
        /// Null until a certificate is stored; set together with Certificate and UserPublicKey.
        /// </summary>
        [JsonPropertyName("CertificateSerialNumber")]
        public ulong? CertificateSerialNumber { get; set; }
        [JsonPropertyName("DateApproved")]
        public DateTime? DateApproved { get; set; }
        /// <summary>
        /// No constructor here sets this to false. It is true when auto-approved or an additional
        /// certificate, null otherwise, unless copied from an old request.
        /// </summary>
        [JsonPropertyName("Approved")]
        public bool? Approved { get; set; }

    }

    /// <summary>
    /// A change request against one group policy, recording what the requester wants added, removed
    /// or edited.
    /// </summary>
    public class DBAADGroupRequestModel
    {
        [Required]
        [Key]
        public string RequestId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Set to UTC at construction.
        /// </summary>
        [Required]
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// The change fields default to empty strings, so a field the request does not touch reads
        /// as "" rather than null.
        /// </summary>
        public string NewPolicyName { get; set; } = string.Empty;
        public string NewCAPubKey { get; set; } = string.Empty;
        public string NewCertType { get; set; } = string.Empty;
        public string NewNotificationEmail { get; set; } = string.Empty;
        public string OwnersToAdd { get; set; } = string.Empty;
        public string OwnersToRemove { get; set; } = string.Empty;
        public string EndpointsToAdd { get; set; } = string.Empty;
        public string EndpointsToRemove { get; set; } = string.Empty;
        public string PoliciesToAdd { get; set; } = string.Empty;
        public string PoliciesToRemove { get; set; } = string.Empty;
        public string PoliciesToEdit { get; set; } = string.Empty;

        public DBAADGroupRequestModel()
        {

        }
        [Required]
        public string PolicyId { get; set; }
        [Required]
        public string ActionPerformed { get; set; }
        [Required]
        public string Requester { get; set; }
        public string RequesterOid { get; set; }
        public string NotificationEmail { get; set; }
        [Required]
        public string TenantId { get; set; }
        /// <summary>
        /// Approver, DateApproved and Approved are null until someone sets them.
        /// </summary>
        public string? Approver { get; set; }
        public DateTime? DateApproved { get; set; }
        public bool? Approved { get; set; }
    }
}
