using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// The stored record of one tenant subscription to the portal.
    /// </summary>
    public class DBTenantInformationModel
    {
        [Key]
        [Required]
        public string SubscriptionID { get; set; }
        [Required]
        public string TenantID { get; set; }
        public string PlanName { get; set; }
        public string FriendlyName { get; set; }
        public bool DualKeyRequired { get; set; }
        public bool GitHubEnabled { get; set; }
        public int GitHubCertLength { get; set; }
        public bool BYOK { get; set; }
        public string KeyLocation { get; set; }
        public bool IsActive { get; set; }
        public bool AzureBilling { get; set; }
        public bool GhMappingEnabled { get; set; }
        public string GhUrl { get; set; }
        public List<DBBillingOwners> BillingOwners { get; set; } = new List<DBBillingOwners>();
    }

    /// <summary>
    /// A key vault that holds a tenant's own keys.
    /// </summary>
    public class DBVaultUsageInformation
    {
        public string VaultLocation { get; set; }
        public string VaultVaultName { get; set; }
    }
}
