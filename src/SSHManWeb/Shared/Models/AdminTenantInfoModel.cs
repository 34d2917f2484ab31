/*
 * Shapes a tenant's administrative settings: dual-key and GitHub options, key storage choice,
 * subscription and plan, billing owners and GitHub mapping. Two constructors copy from a stored
 * tenant record. The richer one also fills the GitHub CA public key and, when BYOK is on, the
 * vault list. Exists is set true by both record constructors and stays false on a parameterless
 * instance.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AdminTenantInfoModel
    {
        public AdminTenantInfoModel() { }
        /// <summary>
        /// Maps fields the same way as the one-record constructor, apart from GHPublicKey and
        /// BYOKKeys. The record's AzureBilling value lands in IsAzure.
        /// </summary>
        public AdminTenantInfoModel(DBTenantInformationModel oldTenantInfo, DBCAKeys existingGHKey, List<AKVModel> akvs)
        {
            TenantID = oldTenantInfo.TenantID;
            DualKeyRequired = oldTenantInfo.DualKeyRequired;
            GitHubEnabled = oldTenantInfo.GitHubEnabled;
            GitHubCertLength = oldTenantInfo.GitHubCertLength;
            BYOK = oldTenantInfo.BYOK;
            KeyLocation = oldTenantInfo.KeyLocation;
            SubscriptionID = oldTenantInfo.SubscriptionID;
            PlanName = oldTenantInfo.PlanName;
            FriendlyName = oldTenantInfo.FriendlyName;
            IsActive = oldTenantInfo.IsActive;
            // A null key leaves GHPublicKey at its empty-string default.
            if (existingGHKey != null) { GHPublicKey = existingGHKey.PublicKey; }
            // Vaults are taken only when the copied BYOK flag is true, and the caller's list is
            // stored as is, not copied. With BYOK off, BYOKKeys stays an empty list even if akvs
            // has entries.
            if (BYOK) { BYOKKeys = akvs; }
            // Each billing owner becomes an AADObjectModel with isValid true, appended to the
            // initially empty Owners list. A null BillingOwners collection throws.
            foreach (var i in oldTenantInfo.BillingOwners) { Owners.Add(new AADObjectModel(i)); }
            GhUrl = oldTenantInfo.GhUrl;
            IsAzure = oldTenantInfo.AzureBilling;
            GhMappingEnabled = oldTenantInfo.GhMappingEnabled;
            Exists = true;
        }

        /// <summary>
        /// Leaves GHPublicKey empty and BYOKKeys empty whatever the BYOK flag says.
        /// </summary>
        public AdminTenantInfoModel(DBTenantInformationModel oldTenantInfo)
        {
            TenantID = oldTenantInfo.TenantID;
            DualKeyRequired = oldTenantInfo.DualKeyRequired;
            GitHubEnabled = oldTenantInfo.GitHubEnabled;
            GitHubCertLength = oldTenantInfo.GitHubCertLength;
            BYOK = oldTenantInfo.BYOK;
            KeyLocation = oldTenantInfo.KeyLocation;
            SubscriptionID = oldTenantInfo.SubscriptionID;
            PlanName = oldTenantInfo.PlanName;
            FriendlyName = oldTenantInfo.FriendlyName;
            IsActive = oldTenantInfo.IsActive;
            foreach (var i in oldTenantInfo.BillingOwners) { Owners.Add(new AADObjectModel(i)); }
            GhUrl = oldTenantInfo.GhUrl;
            IsAzure = oldTenantInfo.AzureBilling;
            GhMappingEnabled = oldTenantInfo.GhMappingEnabled;
            Exists = true;
        }


        [JsonPropertyName("TenantID")]
        public string TenantID { get; set; }

        [JsonPropertyName("DualKeyRequired")]
        public bool DualKeyRequired { get; set; }

        [JsonPropertyName("GitHubEnabled")]
        public bool GitHubEnabled { get; set; }

        [JsonPropertyName("GitHubCertLength")]
        public int GitHubCertLength { get; set; }

        [JsonPropertyName("BYOK")]
        public bool BYOK { get; set; }

        [JsonPropertyName("Exists")]
        public bool Exists { get; set; }

        
        [JsonPropertyName("GHPublicKey")]
        public string GHPublicKey { get; set; } = string.Empty;

        [JsonPropertyName("KeyLocation")]
        public string KeyLocation { get; set; } = string.Empty;

        [JsonPropertyName("BYOKKeys")]
        public List<AKVModel> BYOKKeys { get; set; } = new();

        [Required]
        [JsonPropertyName("SubscriptionID")]
        public string SubscriptionID { get; set; }

        [Required]
        [JsonPropertyName("PlanName")]
        public string PlanName { get; set; }

        [Required(ErrorMessage = "Please enter a name for your subscription.")]
        [JsonPropertyName("FriendlyName")]
        public string FriendlyName { get; set; }

        [JsonPropertyName("IsAzure")]
        public bool IsAzure { get; set; }

        [JsonPropertyName("IsActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Required only rejects a null list, so an empty Owners list still passes.
        /// </summary>
        [JsonPropertyName("Owners")]
        [Required]
        public List<AADObjectModel> Owners { get; set; } = new();

        [JsonPropertyName("GhMappingEnabled")]
        public bool GhMappingEnabled { get; set; }

        [JsonPropertyName("GhUrl")]
        public string GhUrl { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null unless filled in afterwards.
        /// </summary>
        [JsonPropertyName("GhToken")]
        public string GhToken { get; set; }

    }
}
