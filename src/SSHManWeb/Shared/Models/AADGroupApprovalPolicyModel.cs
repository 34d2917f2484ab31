/*
 * Holds one approval rule inside a group policy: which directory objects qualify for automatic or
 * manual approval, who approves, which Linux principals may be issued, the default certificate
 * extensions and a maximum certificate lifetime in hours. An instance can be built empty, from a
 * database record or as a copy of another instance, and JsonPropertyName pins each serialized name
 * to the property name as written.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AADGroupApprovalPolicyModel
    {

        public AADGroupApprovalPolicyModel() { }

        /// <summary>
        /// Fills only id, name, extensions and length, so the AAD lists and principals stay empty.
        /// The stored extensions are one comma-joined string: "a,b" becomes ["a","b"], an empty
        /// string gives a list with one empty entry, nothing is trimmed, and a null value throws.
        /// </summary>
        public AADGroupApprovalPolicyModel(DBApprovalPolicyModel dbPolicy)
        {
            PolicyId = dbPolicy.PolicyId;
            PolicyName = dbPolicy.PolicyName;
            DefaultExtensions = dbPolicy.DefaultExtensions.Split(',').ToList();
            MaxCertLength = dbPolicy.MaxCertLength;
        }

        /// <summary>
        /// Every list is new, so adding or removing entries on the copy leaves the source alone.
        /// Only ValidPrincipals entries are cloned; the AADObjectModel entries in the three AAD
        /// lists are shared with the source.
        /// </summary>
        public AADGroupApprovalPolicyModel(AADGroupApprovalPolicyModel previousPolicy)
        {
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            AutoApprovalAADRequirenments = previousPolicy.AutoApprovalAADRequirenments.ToList();
            ManualApprovalAADRequirenments = previousPolicy.ManualApprovalAADRequirenments.ToList();
            Approvers = previousPolicy.Approvers.ToList();
            ValidPrincipals = previousPolicy.ValidPrincipals.Select(v => new LinuxPrincipalModel(v)).ToList();
            DefaultExtensions = previousPolicy.DefaultExtensions.ToList();
            MaxCertLength = previousPolicy.MaxCertLength;
        }

        [Required]
        [JsonPropertyName("PolicyId")]
        public string PolicyId { get; set; } = Guid.NewGuid().ToString();

        [JsonPropertyName("PolicyName")]
        public string? PolicyName { get; set; }

        [JsonPropertyName("AutoApprovalAADRequirenments")]
        public List<AADObjectModel> AutoApprovalAADRequirenments { get; set; } = new();

        [JsonPropertyName("ManualApprovalAADRequirenments")]
        public List<AADObjectModel> ManualApprovalAADRequirenments { get; set; } = new();

        [JsonPropertyName("Approvers")]
        public List<AADObjectModel> Approvers { get; set; } = new();

        [JsonPropertyName("ValidPrincipals")]
        public List<LinuxPrincipalModel> ValidPrincipals { get; set; } = new();

        [Required]
        [JsonPropertyName("DefaultExtensions")]
        public List<string> DefaultExtensions { get; set; } = new();

        /// <summary>
        /// Measured in hours: 1 to 168 is one week (7 × 24). The default of 0 fails this range
        /// until it is set.
        /// </summary>
        [Required]
        [JsonPropertyName("MaxCertLength")]
        [Range(1, 168, ErrorMessage = "Please enter a value from 1 to 168 hours")]
        public int MaxCertLength { get; set; }
    }
}
