/*
 * Names one key vault by name and location. It is built empty, from a stored vault usage record,
 * or from two strings.
 */
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AKVModel
    {
        public AKVModel() { }

        public AKVModel(DBVaultUsageInformation byokKeyvault)
        {
            VaultLocation = byokKeyvault.VaultLocation;
            VaultVaultName = byokKeyvault.VaultVaultName;
        }

        /// <summary>
        /// Takes the name first and the location second, the reverse of the property order; both
        /// are strings, so a swapped call still compiles.
        /// </summary>
        public AKVModel(string vaultName, string vaultLocation)
        {
            VaultLocation = vaultLocation;
            VaultVaultName = vaultName;
        }

        [JsonPropertyName("VaultLocation")]
        public string VaultLocation { get; set; }

        [JsonPropertyName("VaultVaultName")]
        public string VaultVaultName { get; set; }
    }
}
