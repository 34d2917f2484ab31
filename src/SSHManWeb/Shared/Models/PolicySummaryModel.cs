/*
 * Carries a policy's summary over JSON, and each JsonPropertyName fixes the wire name to the
 * property's own PascalCase name, whatever naming policy the serializer options set.
 */
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// The top-level fields of a hybrid or Azure policy, without owners, endpoints or approval
    /// rules.
    /// </summary>
    public class PolicySummaryModel
    {
        [JsonPropertyName("PolicyId")]
        public string PolicyId { get; set; }

        [JsonPropertyName("PolicyName")]
        public string? PolicyName { get; set; }

        [JsonPropertyName("NotificationEmail")]
        public string? NotificationEmail { get; set; }

        [JsonPropertyName("ScopeGuid")]
        public string ScopeGuid { get; set; }

        [JsonPropertyName("CAPublicKey")]
        public string? CAPublicKey { get; set; }

        [JsonPropertyName("CertificateType")]
        public string? CertificateType { get; set; }

        /// <summary>
        /// IsOwner and AutoAddPrincipalstoVMs stay false when the JSON leaves them out, because a
        /// bool property starts at its default.
        /// </summary>
        [JsonPropertyName("IsOwner")]
        public bool IsOwner { get; set; }

        [JsonPropertyName("AutoAddPrincipalstoVMs")]
        public bool AutoAddPrincipalstoVMs { get; set; }

        [JsonPropertyName("SubscriptionID")]
        public string SubscriptionID { get; set; }
    }
}
