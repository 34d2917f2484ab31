/*
 * Groups one tenant record with counts for an administrator dashboard: policies, endpoints, SSH
 * requests and several GitHub figures. Only the tenant record comes through the constructor, so
 * every count starts at zero and is set separately.
 */
using System.Formats.Asn1;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AdminDashboardModel
    {
        public AdminDashboardModel() { }

        public AdminDashboardModel(DBTenantInformationModel sub)
        {
            // Stores the same record reference, not a copy.
            Subscription = sub;
        }

        [JsonPropertyName("Subscription")]
        public DBTenantInformationModel Subscription { get; set; }

        [JsonPropertyName("NumberPolicies")]
        public int NumberPolicies { get; set; }

        [JsonPropertyName("NumberEndpoints")]
        public int NumberEndpoints { get; set; }

        [JsonPropertyName("NumberSSHRequests")]
        public int NumberSSHRequests { get; set; }

        [JsonPropertyName("NumberGhMAUs")]
        public int NumberGhMAUs { get; set; }

        [JsonPropertyName("NumberGhRequests")]
        public int NumberGhRequests { get; set; }

        [JsonPropertyName("NumberMappedGhUsers")]
        public int NumberMappedGhUsers { get; set; }
    }
}
