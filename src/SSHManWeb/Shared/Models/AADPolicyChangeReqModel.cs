/*
 * Records one requested change to a group policy as a set of deltas. These cover a new name,
 * email, CA key or certificate type, plus lists of owners, endpoints and approval policies to add
 * or remove, and approval rules to edit. Request id and UTC creation time are filled in on
 * construction. Approver, DateApproved and Approved start null.
 */
using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{
    public class AADPolicyChangeReqModel
    {
        public AADPolicyChangeReqModel() { }

        [Required]
        public string RequestId { get; set; } = Guid.NewGuid().ToString();

        [Required]
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;

        [Required]
        public string PolicyId { get; set; }

        [Required]
        public string ActionPerformed { get; set; }

        [Required]
        public string Requester { get; set; }

        public string? RequesterOid { get; set; }

        /// <summary>
        /// The New* strings start as empty strings rather than null, while NotificationEmail and
        /// RequesterOid start null.
        /// </summary>
        public string? NewPolicyName { get; set; } = string.Empty;

        public string? NotificationEmail { get; set; }

        public string? NewNotificationEmail { get; set; } = string.Empty;

        public string? NewCAPubKey { get; set; } = string.Empty;

        public string? NewCertType { get; set; } = string.Empty;

        public List<AADObjectModel> OwnersToAdd { get; set; } = new();

        public List<AADObjectModel> OwnersToRemove { get; set; } = new();

        public List<string> EndpointsToAdd { get; set; } = new();
        public List<string> EndpointsToRemove { get; set; } = new();

        public List<AADGroupApprovalPolicyModel> PoliciesToAdd { get; set; } = new();
        public List<AADGroupApprovalPolicyModel> PoliciesToRemove { get; set; } = new();
        /// <summary>
        /// Edits use the database request model, while additions and removals use the full approval
        /// policy model.
        /// </summary>
        public List<DBAADGroupApprovalReqModel> PoliciesToEdit { get; set; } = new();

        [Required]
        public string TenantId { get; set; }

        public string? Approver { get; set; }

        public DateTime? DateApproved { get; set; }

        /// <summary>
        /// Three states: null on a new request, otherwise true or false.
        /// </summary>
        public bool? Approved { get; set; }
    }
}
