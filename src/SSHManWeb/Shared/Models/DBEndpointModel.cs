/*
 * Describes an endpoint row that links an address to a tenant and the policy it belongs to, with
 * optional Azure VM details. Two constructors map an AzureVMResource and set PolicyType to
 * "AzurePolicy", and the third takes each value explicitly.
 */
using System.Text.Json.Serialization;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBEndpointModel
    {
        public DBEndpointModel()
        {
        }
        /// <summary>
        /// The mapping matches the next constructor with addedCert false. The VM's IP address, not
        /// its FQDN or resource id, becomes Endpoint.
        /// </summary>
        public DBEndpointModel(AzureVMResource azureVM)
        {
            Endpoint = azureVM.IPAddress;
            TenantId = azureVM.TenantId;
            ParentPolicyId = azureVM.ParentPolicyId;
            PolicyType = "AzurePolicy";
            FQDN = azureVM.FQDN;
            AzureVMName= azureVM.VMName;
            VMResourceID = azureVM.ResourceID;   
            AddedPolicyCert = false;
        }
        public DBEndpointModel(AzureVMResource azureVM, bool addedCert)
        {
            Endpoint = azureVM.IPAddress;
            TenantId = azureVM.TenantId;
            ParentPolicyId = azureVM.ParentPolicyId;
            PolicyType = "AzurePolicy";
            FQDN = azureVM.FQDN;
            AzureVMName = azureVM.VMName;
            VMResourceID = azureVM.ResourceID;
            AddedPolicyCert = addedCert;
        }
        /// <summary>
        /// FQDN and AzureVMName stay null here, and AddedPolicyCert stays null rather than false.
        /// subID, when given, is stored in VMResourceID.
        /// </summary>
        public DBEndpointModel(string endpoint, string tenandID, string parentID, string policyType, string? subID = null)
        {
            Endpoint = endpoint;
            TenantId = tenandID;
            ParentPolicyId = parentID;
            PolicyType = policyType;
            VMResourceID = subID;
        }
        /// <summary>
        /// Each JSON name equals its property name, so serialization keeps this exact casing
        /// whatever naming policy the serializer uses.
        /// </summary>
        [JsonPropertyName("Endpoint")]

        public string Endpoint { get; set; }
        [JsonPropertyName("TenantId")]

        public string TenantId { get; set; }
        [JsonPropertyName("ParentPolicyId")]
        public string ParentPolicyId { get; set; }
        [JsonPropertyName("PolicyType")]
        public string PolicyType { get; set; }
        [JsonPropertyName("FQDN")]
        public string? FQDN { get; set; }
        [JsonPropertyName("AzureVMName")]
        public string? AzureVMName { get; set; }
        [JsonPropertyName("VMResourceID")]
        public string? VMResourceID { get; set; }
        [JsonPropertyName("AddedPolicyCert")]
        public bool? AddedPolicyCert { get; set; }
    }
}
