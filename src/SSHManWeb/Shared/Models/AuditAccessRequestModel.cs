using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// This is an audit module representing an request to access to a VM module that is created to simplify export of the audit module.
    /// </summary>
    public class AuditAccessRequestModel
    {
        public AuditAccessRequestModel()
        {

        }
        /// <summary>
        /// Copies the request fields into a flat audit record. Sudo is not part of the audit
        /// record. String properties share the same instances as the source.
        /// </summary>
        public AuditAccessRequestModel(DBAccessRequestModel oldRequest)
        {
            RequestorFriendlyName = oldRequest.RequestorFriendlyName;
            RequestorOId = oldRequest.RequestorOId;
            LinuxPrincipal = oldRequest.LinuxPrincipal;
            EndpointsRequested = oldRequest.EndpointsRequested;
            EndpointsGrantedAccess = oldRequest.EndpointsGrantedAccess;
            GrandparentPolicyID = oldRequest.GrandparentPolicyID;
            ParentPolicyID = oldRequest.ParentPolicyID;
            PolicyName = oldRequest.PolicyName;
            PolicyType = oldRequest.PolicyType;
            HoursRequested = oldRequest.HoursRequested;
            Approver = oldRequest.Approver;
            DateApproved = oldRequest.DateApproved;
            Approved = oldRequest.Approved;
            AditionalCert = oldRequest.AditionalCert;
            RequestDate = oldRequest.RequestDate;
            CertificateSerialNumber = oldRequest.CertificateSerialNumber;
            UserPublicKey = oldRequest.UserPublicKey;
            Certificate = oldRequest.Certificate;
        }
        /// <summary>
        /// Explicit names keep the serialized keys equal to the property names, even if a naming
        /// policy such as camelCase is configured.
        /// </summary>
        [JsonPropertyName("RequestDate")]
        public DateTime RequestDate { get; set; }
        [JsonPropertyName("RequestorFriendlyName")]
        public string RequestorFriendlyName { get; set; }
        /// <summary>
        /// Email.
        /// </summary>
        [JsonPropertyName("RequestorOId")]
        public string RequestorOId { get; set; }
        /// <summary>
        /// The requested linux principal.
        /// </summary>
        [JsonPropertyName("LinuxPrincipal")]
        public string LinuxPrincipal { get; set; }
        /// <summary>
        /// Endpoints requested without FQDN.
        /// </summary>
        [JsonPropertyName("EndpointsRequested")]
        public string EndpointsRequested { get; set; }
        /// <summary>
        /// Endpoints with FQDN.
        /// </summary>
        [JsonPropertyName("EndpointsGrantedAccess")]
        public string EndpointsGrantedAccess { get; set; }
        /// <summary>
        /// GUID representing the PolicyId of the parent AccessPolicy
        /// </summary>
        [JsonPropertyName("GrandparentPolicyID")]
        public string GrandparentPolicyID { get; set; }
        /// <summary>
        /// GuiD representing the ID of the LinuxPrincipalPolicy
        /// </summary>
        [JsonPropertyName("ParentPolicyID")]
        public string ParentPolicyID { get; set; }
        /// <summary>
        /// Name of policy.
        /// </summary>
        [JsonPropertyName("PolicyName")]
        public string PolicyName { get; set; }
        /// <summary>
        /// Could be a service principal, user.
        /// </summary>
        [JsonPropertyName("PolicyType")]
        public string PolicyType { get; set; }
        /// <summary>
        /// How many hours access is requested for.
        /// </summary>
        [JsonPropertyName("HoursRequested")]
        public int HoursRequested { get; set; }
        /// <summary>
        /// If a certificate was to be added.
        /// </summary>
        [JsonPropertyName("AditionalCert")]
        public bool AditionalCert { get; set; } = false;
        /// <summary>
        /// JWT serialnumber of the self-service MFA token issued to VM.
        /// </summary>
        [JsonPropertyName("CertificateSerialNumber")]
        public UInt64? CertificateSerialNumber { get; set; }
        /// <summary>
        /// The ECDSA public key of the device requesting access, to be added to the certificate if needed, for additional MFA.
        /// </summary>
        [JsonPropertyName("UserPublicKey")]
        public string UserPublicKey { get; set; }
        /// <summary>
        /// JWT of the MFA token.
        /// </summary>
        [JsonPropertyName("Certificate")]
        public string Certificate { get; set; }
        /// <summary>
        /// Who approved the access request.
        /// </summary>
        [JsonPropertyName("Approver")]
        public string Approver { get; set; }
        /// <summary>
        /// If a request was made to an approver.
        /// </summary>
        [JsonPropertyName("DateApproved")]
        public DateTime? DateApproved { get; set; } = null;
        /// <summary>
        /// If the request was denied or approved.
        /// True - approved
        /// False - denied
        /// null - pending - shouldn't be
        /// </summary>
        [JsonPropertyName("Approved")]
        public bool? Approved { get; set; }
    }

    /// <summary>
    /// This is an audit module representing an request to access to an Access module.
    /// </summary>
    public class AuditGitHubAccessModel
    {
        /// <summary>
        /// Defaults to the creation time in UTC. The copying constructor overwrites it with the
        /// stored request date.
        /// </summary>
        [JsonPropertyName("RequestDate")]
        public DateTime RequestDate { get; set; } = DateTime.UtcNow;
        public AuditGitHubAccessModel()
        {

        }
        /// <summary>
        /// Flattens a stored GitHub request for export. Unlike AuditAccessRequestModel,
        /// CertificateSerialNumber here is not nullable, so an unset serial reads as 0.
        /// </summary>
        public AuditGitHubAccessModel(DBGitHubRequests dBGitHubRequest)
        {
            TenantId = dBGitHubRequest.TenantId;
            RequestDate = dBGitHubRequest.RequestDate;
            RequestorFriendlyName = dBGitHubRequest.RequestorFriendlyName;
            RequestorOId = dBGitHubRequest.RequestorOId;
            Certificate = dBGitHubRequest.Certificate;
            UserPublicKey = dBGitHubRequest.UserPublicKey;
            CertificateSerialNumber = dBGitHubRequest.CertificateSerialNumber;
        }
        [JsonPropertyName("TenantId")]
        public string TenantId { get; set; }
        [JsonPropertyName("RequestorFriendlyName")]
        public string RequestorFriendlyName { get; set; }
        [JsonPropertyName("RequestorOId")]
        public string RequestorOId { get; set; }
        /// <summary>
        /// JWT of the MFA token.
        /// </summary>
        [JsonPropertyName("Certificate")]
        public string Certificate { get; set; }
        /// <summary>
        /// The ECDSA public key of the device requesting access, to be added to the certificate if needed, for additional MFA.
        /// </summary>
        [JsonPropertyName("UserPublicKey")]
        public string UserPublicKey { get; set; }
        /// <summary>
        /// JWT serialnumber of the self-service MFA token issued to VM.
        /// </summary>
        [JsonPropertyName("CertificateSerialNumber")]
        public UInt64 CertificateSerialNumber { get; set; }
    }

    /// <summary>
    /// Audit request model, to get the requests for given time range.
    /// </summary>
    public class AuditRequestModel
    {
        /// <summary>
        /// The default window is the last 90 days in UTC. The two UtcNow calls run separately, so
        /// DateTo is a few ticks later than DateFrom plus 90 days.
        /// </summary>
        public AuditRequestModel()
        {
            DateFrom = DateTime.UtcNow.AddDays(-90);
            DateTo = DateTime.UtcNow;
        }

        /// <summary>
        /// Nullable so a caller can clear either bound. Whoever runs the query decides what a null
        /// bound means.
        /// </summary>
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
    }
}
