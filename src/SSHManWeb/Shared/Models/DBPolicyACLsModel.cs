using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// One directory object's role on a policy ("AutoApproved", "ManualApproved", "Approver" or
    /// "Owner"), with the approval policy as parent and the hybrid or Azure policy as grandparent.
    /// Azure rows also carry the policy's scope.
    /// </summary>
    public class DBPolicyACLsModel
    {
        public DBPolicyACLsModel()
        {
        }

        public DBPolicyACLsModel(AADObjectModel aadObject, string tenantID, string role, string parentID, string grandParentID, string policyType, string? scope = null)
        {
            ObjectId = aadObject.ObjectId;
            ObjectFriendlyName = aadObject.FriendlyName;
            ObjectType = aadObject.ObjectType;
            TenantId = tenantID;
            Role = role;
            ParentPolicyId = parentID;
            GrandparentPolicyID = grandParentID;
            PolicyType = policyType;
            Scope = scope;
        }

        [Required]
        [Key]
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        [Required]
        public string ObjectId { get; set; }
        public string ObjectFriendlyName { get; set; }
        [Required]
        public string ObjectType { get; set; }
        [Required]
        public string TenantId { get; set; }
        [Required]
        public string Role { get; set; }
        [Required]
        public string ParentPolicyId { get; set; }
        [Required]
        public string GrandparentPolicyID { get; set; }
        [Required]
        public string PolicyType { get; set; }
        public string? Scope { get; set; }
    }
}
