/*
 * Describes a group policy: its owners, notification email, subscription, endpoint list, CA public
 * key and certificate type, plus nested approval policies that each carry their own rules. A copy
 * constructor produces an independent working copy. A summary constructor builds a header-only
 * instance whose owner, endpoint and policy lists stay empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AADGroupPolicyModel
    {

        public AADGroupPolicyModel() { }

        /// <summary>
        /// Owners and approval policies are deep-copied through their own copy constructors, so
        /// each nested approval policy also gets fresh lists. Endpoints are strings, so a new list
        /// is enough.
        /// </summary>
        public AADGroupPolicyModel(AADGroupPolicyModel previousPolicy)
        {
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            NotificationEmail = previousPolicy.NotificationEmail;
            Owners = previousPolicy.Owners.Select(v => new AADObjectModel(v)).ToList();
            Policies = previousPolicy.Policies.Select(v => new AADGroupApprovalPolicyModel(v)).ToList();
            Endpoints = previousPolicy.Endpoints.ToList();
            CAPublicKey = previousPolicy.CAPublicKey;
            CertificateType = previousPolicy.CertificateType;
            IsOwner = previousPolicy.IsOwner;
            SubscriptionID = previousPolicy.SubscriptionID;
        }

        /// <summary>
        /// Only summary fields are copied, so owners, endpoints and approval policies stay as empty
        /// lists on an instance built this way.
        /// </summary>
        public AADGroupPolicyModel(PolicySummaryModel policySummary)
        {
            PolicyId = policySummary.PolicyId;
            PolicyName = policySummary.PolicyName;
            NotificationEmail = policySummary.NotificationEmail;
            CAPublicKey = policySummary.CAPublicKey;
            CertificateType = policySummary.CertificateType;
            IsOwner = policySummary.IsOwner;
            SubscriptionID = policySummary.SubscriptionID;
        }

        /// <summary>
        /// Marked as the key. New instances get a random GUID string unless a constructor
        /// overwrites it.
        /// </summary>
        [Required]
        [JsonPropertyName("PolicyId")]
        [Key]
        public string PolicyId { get; set; } = Guid.NewGuid().ToString();

        [Required]
        [JsonPropertyName("PolicyName")]
        public string? PolicyName { get; set; }

        [Required]
        [JsonPropertyName("SubscriptionID")]
        public string? SubscriptionID { get; set; }

        [Required]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [JsonPropertyName("NotificationEmail")]
        public string? NotificationEmail { get; set; }

        /// <summary>
        /// Required only rejects a null list, so an empty Owners list still passes validation.
        /// </summary>
        [Required]
        [JsonPropertyName("Owners")]
        public List<AADObjectModel> Owners { get; set; } = new();

        [JsonPropertyName("Endpoints")]
        public List<string> Endpoints { get; set; } = new();

        [JsonPropertyName("Policies")]
        public List<AADGroupApprovalPolicyModel> Policies { get; set; } = new();

        [JsonPropertyName("CAPublicKey")]
        public string? CAPublicKey { get; set; }

        [JsonPropertyName("CertificateType")]
        public string? CertificateType { get; set; }

        [JsonPropertyName("IsOwner")]
        public bool IsOwner { get; set; }
    }
}
