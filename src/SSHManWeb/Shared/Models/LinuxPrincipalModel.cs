using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// A Linux login that an approval policy may issue certificates for. Two principals are equal
    /// when name, notes and sudo all match, so the policy diffs can compare them with Equals.
    /// </summary>
    public class LinuxPrincipalModel
    {
        public LinuxPrincipalModel() { }

        public LinuxPrincipalModel(LinuxPrincipalModel previousPrincipal)
        {
            PrincipalName = previousPrincipal.PrincipalName;
            Notes = previousPrincipal.Notes;
            Sudo = previousPrincipal.Sudo;
        }

        [JsonPropertyName("PrincipalName")]
        public string PrincipalName { get; set; }

        [JsonPropertyName("Notes")]
        public string? Notes { get; set; }

        [JsonPropertyName("Sudo")]
        public bool Sudo { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is LinuxPrincipalModel other
                && PrincipalName == other.PrincipalName
                && Notes == other.Notes
                && Sudo == other.Sudo;
        }

        public override int GetHashCode()
        {
            return (PrincipalName, Notes, Sudo).GetHashCode();
        }
    }
}
