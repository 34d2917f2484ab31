/*
 * Records one usage entry tied to a subscription id and a name, with optional tenant and usage
 * type. It also flags whether the entry was added to billing and whether it is Azure. A new
 * instance gets a random GUID key and the current UTC time.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AdminUsageModel
    {
        public AdminUsageModel() { }

        [Required]
        [Key]
        [JsonPropertyName("UsageID")]
        public string UsageID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// UTC, so stored values do not shift with the server's time zone.
        /// </summary>
        [JsonPropertyName("DateAdded")]
        public DateTime DateAdded { get; set; } = DateTime.UtcNow;

        [Required]
        [JsonPropertyName("SubID")]
        public string SubID { get; set; }

        [JsonPropertyName("TenantID")]
        public string? TenantID { get; set; }

        [JsonPropertyName("UsageType")]
        public string? UsageType { get; set; }

        [Required]
        [JsonPropertyName("Name")]
        public string Name { get; set; }

        [JsonPropertyName("AddedtoBilling")]
        public bool AddedtoBilling { get; set; }

        [JsonPropertyName("IsAzure")]
        public bool IsAzure { get; set; }
    }
}
