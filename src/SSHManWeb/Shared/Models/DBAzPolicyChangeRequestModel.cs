/*
 * Describes one stored request to change an Azure policy: who asked, when, for which policy, scope
 * and tenant, and the proposed new values. Required fields are marked for data-annotation
 * validation, and RequestId is the entity key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBAzPolicyChangeRequestModel
    {
        public DBAzPolicyChangeRequestModel()
        {

        }

        /// <summary>
        /// A fresh GUID string is generated for every instance, even one that is filled in
        /// afterwards, so each request has its own key unless one is assigned.
        /// </summary>
        [Required]
        [Key]
        public string RequestId { get; set; } = System.Guid.NewGuid().ToString();
        [Required]
        public string PolicyId { get; set; }
        /// <summary>
        /// Stamped in UTC when the object is constructed, not when it is saved.
        /// </summary>
        [Required]
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;
        [Required]
        public string ScopeID { get; set; }
        [Required]
        public string ActionPerformed { get; set; }
        [Required]
        public string Requester { get; set; }
        public string RequesterOid { get; set; }
        [Required]
        public string TenantID { get; set; }
        public string NotificationEmail { get; set; }
        public string NewPolicyName { get; set; } = string.Empty;
        public string? NewCAPubKey { get; set; } = string.Empty;
        public string NewCertType { get; set; } = string.Empty;
        public string NewNotificationEmail { get; set; } = string.Empty;
        /// <summary>
        /// Owner and policy changes are held as single strings, not lists.
        /// </summary>
        public string? OwnersToAdd { get; set; } = string.Empty;
        public string? OwnersToRemove { get; set; } = string.Empty;
        public string? PoliciesToAdd { get; set; } = string.Empty;
        public string? PoliciesToRemove { get; set; } = string.Empty;
        public string? PoliciesToEdit { get; set; } = string.Empty;
        public bool AutoAddPrincipalstoVMs { get; set; } 

        /// <summary>
        /// The approval fields have no defaults. Approver and DateApproved start null, and
        /// Approved, being a nullable bool, starts null rather than false.
        /// </summary>
        public string Approver { get; set; }
        public DateTime? DateApproved { get; set; }
        public bool? Approved { get; set; }

    }
}
