using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{

    /// <summary>
    /// This is a module representing a module that user has access to with the given AAD group membership.
    /// </summary>
    public class AvailableEndpointModel : IEquatable<AvailableEndpointModel>
    {
        public AvailableEndpointModel()
        {

        }
        /// <summary>
        /// HoursRequested starts at the policy maximum, so the user can only shorten it.
        /// </summary>
        public AvailableEndpointModel(DBLinuxPrincipalModel linuxPrincipal, DBEndpointModel endpoint, DBApprovalPolicyModel accessPolicy, bool autoApproved)
        {
            LinuxPrincipal = linuxPrincipal.PrincipalName;
            Sudo = linuxPrincipal.Sudo;
            AutoApproved = autoApproved;
            MaxHours = accessPolicy.MaxCertLength;
            HoursRequested = accessPolicy.MaxCertLength;
            Endpoint = endpoint.Endpoint;
            FQDN = endpoint.FQDN;
            AzureVMName = endpoint.AzureVMName;
            PolicyId = linuxPrincipal.ParentPolicyId;
            GrandpaPolicyId = linuxPrincipal.GrandparentPolicyID;
            PolicyName = accessPolicy.PolicyName;
            PolicyType = linuxPrincipal.PolicyType;
        }
        /// <summary>
        /// Rebuilds an entry from an existing request. FQDN and AzureVMName are not set here and
        /// stay null, which changes how Equals compares this entry with endpoint-built entries.
        /// </summary>
        public AvailableEndpointModel(DBAccessRequestModel accessReq)
        {
            LinuxPrincipal = accessReq.LinuxPrincipal;
            Sudo = accessReq.Sudo;
            // A request still waiting for approval has no Approver and counts as not
            // auto-approved. The literal matches AppConstants.AUTOAPPROVED.
            AutoApproved = "AutoApproved".Equals(accessReq.Approver);
            // The maximum is the previously requested length, so a repeat request cannot be longer
            // than the original.
            MaxHours = accessReq.HoursRequested;
            HoursRequested = accessReq.HoursRequested;
            Endpoint = accessReq.EndpointsRequested;
            PolicyId = accessReq.ParentPolicyID;
            GrandpaPolicyId = accessReq.GrandparentPolicyID;
            PolicyName = accessReq.PolicyName;
            PolicyType = accessReq.PolicyType;
        }

        /// <summary>
        /// Created for the CompareTo to work with the Distinct method.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(AvailableEndpointModel? other)
        {
            if (other == null)
            {
                return false;
            }
            // Identity is Endpoint, LinuxPrincipal, FQDN and GrandpaPolicyId. Entries that differ
            // only in PolicyId, Sudo, hours or Selected count as equal.
            return Endpoint == other.Endpoint && LinuxPrincipal == other.LinuxPrincipal && FQDN == other.FQDN && GrandpaPolicyId == other.GrandpaPolicyId;
        }

        /// <summary>
        /// Created for the CompareTo to work with the Distinct method.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same four fields as Equals, so equal instances hash alike. A field added to
            // one must be added to the other.
            return (Endpoint, LinuxPrincipal, FQDN, GrandpaPolicyId).GetHashCode();
        }

        /// <summary>
        /// The linux principal name building the endpoint.
        /// </summary>
        [JsonPropertyName("LinuxPrincipal")]
        public string LinuxPrincipal { get; set; }
        /// <summary>
        /// If the principal has sudo rights added to the linux principal being generated.
        /// </summary>
        [JsonPropertyName("Sudo")]
        public bool Sudo { get; set; }
        /// <summary>
        /// If the request is set to be auto approved.
        /// </summary>
        [JsonPropertyName("AutoApproved")]
        public bool AutoApproved { get; set; }
        /// <summary>
        /// The maximum number of hours access is allowed for.
        /// </summary>
        [JsonPropertyName("MaxHours")]
        public int MaxHours { get; set; }
        /// <summary>
        /// Hours requested to grant access for.
        /// </summary>
        [JsonPropertyName("HoursRequested")]
        public int HoursRequested { get; set; }
        /// <summary>
        /// The DNS name of the server (if it has one) else the public IP address.
        /// </summary>
        [JsonPropertyName("Endpoint")]
        public string Endpoint { get; set; }
        /// <summary>
        /// The FQDN of the server to access.
        /// </summary>
        [JsonPropertyName("FQDN")]
        public string FQDN { get; set; }
        /// <summary>
        /// The display name of the given VM in Azure Portal
        /// </summary>
        [JsonPropertyName("AzureVMName")]
        public string AzureVMName { get; set; }
        /// <summary>
        /// An access policy ID - if needed to distinguish betten 2 policies granting the same access to the endpoint.
        /// </summary>
        [JsonPropertyName("PolicyId")]
        public string PolicyId { get; set; }
        /// <summary>
        /// An access policy ID - if needed to distinguish betten 2 policies granting the same access to the endpoint via different linux principals.
        /// </summary>
        [JsonPropertyName("GrandpaPolicyId")]
        public string GrandpaPolicyId { get; set; }
        /// <summary>
        /// The name of the access policy.
        /// </summary>
        [JsonPropertyName("PolicyName")]
        public string PolicyName { get; set; }
        /// <summary>
        /// The type of AAD identity that has access to the server.
        /// Valid options are users, groups and service principals.
        /// </summary>
        [JsonPropertyName("PolicyType")]
        public string PolicyType { get; set; }
        /// <summary>
        /// Indicates if the endpoint is selected to be requested access for.
        /// This is used in the RDP selection pane View.
        /// </summary>
        [JsonPropertyName("Selected")]
        public bool Selected { get; set; }
    }

    /// <summary>
    /// This is a module representing a tenant subscription a user can access with the given access module.
    /// </summary>
    public class AvailableSubscriptionModel
    {

        public AvailableSubscriptionModel()
        {

        }
        public AvailableSubscriptionModel(DBTenantInformationModel oldTenantInfo)
        {
            BYOK = oldTenantInfo.BYOK;
            SubscriptionID = oldTenantInfo.SubscriptionID;
            PlanName = oldTenantInfo.PlanName;
            FriendlyName = oldTenantInfo.FriendlyName;
        }

        /// <summary>
        /// The ID of the subscription as it is in Azure.
        /// </summary>
        [JsonPropertyName("SubscriptionID")]
        public string SubscriptionID { get; set; }
        /// <summary>
        /// The payment plan name in the portal.
        /// </summary>
        [JsonPropertyName("PlanName")]
        public string PlanName { get; set; }
        /// <summary>
        /// The friendly name of the subscription.
        /// </summary>
        [JsonPropertyName("FriendlyName")]
        public string FriendlyName { get; set; }
        /// <summary>
        /// If the subscription will be BYOK. Else will use the ezSSH Default key. 
        /// </summary>
        [JsonPropertyName("BYOK")]
        public bool BYOK { get; set; }
    }
}
