/*
 * Stores one Linux principal under a policy: its name, notes and sudo flag, plus the ids of its
 * parent and grandparent policies, the tenant and the policy type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBLinuxPrincipalModel
    {
        public DBLinuxPrincipalModel()
        {
        }

        /// <summary>
        /// Each call creates a new Id, so the same principal attached to two approval policies
        /// becomes two separate rows.
        /// </summary>
        public DBLinuxPrincipalModel(LinuxPrincipalModel previousPrincipal,string tenandID, string parentID, string grandParentID, string policyType)
        {
            PrincipalName = previousPrincipal.PrincipalName;
            Notes = previousPrincipal.Notes;
            Sudo = previousPrincipal.Sudo;
            ParentPolicyId = parentID;
            PolicyType = policyType;
            TenantId = tenandID;
            GrandparentPolicyID = grandParentID;
        }    
        [Required]
        [Key]
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        [Required]
        public string PrincipalName { get; set; }
        public string? Notes { get; set; }
        public bool Sudo { get; set; }
        [Required]
        public string ParentPolicyId { get; set; }
        [Required]
        public string TenantId { get; set; }
        [Required]
        public string GrandparentPolicyID { get; set; }
        [Required]
        public string PolicyType { get; set; }
    }
}
