/*
 * Maps an AzurePolicyModel onto a flat storage row for the policy itself, keyed by PolicyId, and
 * adds the tenant and a derived parent scope. The mapping constructor copies fields one to one
 * except ScopeParentGuid, which it computes from the scope type and the scope path.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBAzurePolicyModel
    {
        public DBAzurePolicyModel() 
        {
        }
        /// <summary>
        /// The ScopeType comparison and the ScopeGuid search below both ignore case.
        /// </summary>
        public DBAzurePolicyModel(AzurePolicyModel azurePolicy, string tenantID)
        {
            // The source policy's id replaces the random GUID default, so the row keeps the
            // policy's existing identity.
            PolicyId = azurePolicy.AzPolicyId;
            PolicyName = azurePolicy.PolicyName;
            NotificationEmail = azurePolicy.NotificationEmail;
            ScopeGuid = azurePolicy.ScopeGuid;

            // A subscription scope is its own parent. ScopeType must be non-null here, or the
            // Equals call throws.
            if (azurePolicy.ScopeType.Equals("Subscription",StringComparison.InvariantCultureIgnoreCase))
            {
                ScopeParentGuid = azurePolicy.ScopeGuid;
            }
            else
            {
                // For any other scope, the parent is the text before "/resourceGroups/", in any
                // case, so "/subscriptions/abc/resourceGroups/rg1" gives "/subscriptions/abc". A
                // scope without that marker, such as a management group, is its own parent.
                int resourceGroupIndex = azurePolicy.ScopeGuid.IndexOf("/resourceGroups/", StringComparison.OrdinalIgnoreCase);
                ScopeParentGuid = resourceGroupIndex < 0 ? azurePolicy.ScopeGuid : azurePolicy.ScopeGuid.Substring(0, resourceGroupIndex);
            }
            ScopeType = azurePolicy.ScopeType;
            CAPublicKey = azurePolicy.CAPublicKey;
            CertificateType = azurePolicy.CertificateType;
            AutoAddPrincipalstoVMs = azurePolicy.AutoAddPrincipalstoVMs;
            // The tenant comes from the caller, not from the source model.
            TenantId = tenantID;
            SubscriptionID = azurePolicy.SubscriptionID;
        }
        /// <summary>
        /// The GUID default only applies to rows built with the parameterless constructor, because
        /// the mapping constructor overwrites it.
        /// </summary>
        [Key]
        [Required]
        public string PolicyId { get; set; } = System.Guid.NewGuid().ToString();
        [Required]
        public string PolicyName { get; set; }
        /// <summary>
        /// Validation requires a value and also checks that it is in email format.
        /// </summary>
        [Required]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        public string NotificationEmail { get; set; }
        [Required]
        public string ScopeGuid { get; set; }
        public string ScopeType { get; set; }
        public string ScopeParentGuid { get; set; }
        public string CAPublicKey { get; set; }
        public string CertificateType { get; set; }
        public bool AutoAddPrincipalstoVMs { get; set; } 
        [Required]
        public string TenantId { get; set; }
        [Required]
        public string SubscriptionID { get; set; }
    }
}
