using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{

    /// <summary>
    /// Model object representing the Azure Policy Owner Update Request.
    /// </summary>
    public class AzPolicyChangeReqModel
    {
        #region Properties
        /// <summary>
        /// The GUID of the owner update request, as it is created in the database.
        /// </summary>
        [Required]
        public string RequestId { get; set; }
        /// <summary>
        /// When the request was created.
        /// </summary>
        [Required]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// If Modify, this will be the PolicyId. For creation and deletion it will be empty.
        /// </summary>
        [Required]
        public string PolicyId { get; set; }
        /// <summary>
        /// The modified policy's scope ID. For Modify and Delete operation, this won't be null, since it is being updated.
        /// </summary>
        [Required]
        public string ScopeID { get; set; }
        /// <summary>
        /// Type of operation being requested.
        /// </summary>
        [Required]
        public string ActionPerformed { get; set; }
        /// <summary>
        /// The normalized email address of the one making the request.
        /// </summary>
        [Required]
        public string Requester { get; set; }
        /// <summary>
        /// The objectid of the requester.
        /// </summary>
        public string RequesterOid { get; set; }
        /// <summary>
        /// If set, the user will recieve an email from the webapp AAD principal informing him regarding the decision made on his policy.
        /// </summary>
        public string NotificationEmail { get; set; }
        /// <summary>
        /// The GUID of the requester's tenant.
        /// </summary>
        [Required]
        public string TenantId { get; set; }
        /// <summary>
        /// The new name of the policy to set. If not set, policy name not affected even if changed in request.
        /// </summary>
        public string NewPolicyName { get; set; }
        /// <summary>
        /// The new CA PubKey if needed. If not set, policy name not affected even if changed in request.
        /// </summary>
        public string NewCAPubKey { get; set; }
        /// <summary>
        /// The new cert type to set if needed. If not set, policy name not affected even if changed in request.
        /// </summary>
        public string NewCertType { get; set; }
        /// <summary>
        /// Sets a new notification email. If no value submitted, notification email won't be affected.
        /// </summary>
        public string NewNotificationEmail { get; set; }
        /// <summary>
        /// If we have the right to auto add principals.
        /// </summary>
        public bool AutoAddPrincipalstoVMs { get; set; }
        /// <summary>
        /// List of AAD principals requested for addition. <br/>
        /// Approved requests will have their new LinuxPrincipal generated (Also called "Parent Principal").
        /// </summary>
        public List<AADObjectModel> AADOwnersToAdd { get; set; } = new List<AADObjectModel>();
        /// <summary>
        /// List of Azure RBAC Scopes having access to the given rule - requested for addition.<br/>
        /// Approved requests will have their new LinuxPrincipal generated (Also called "Parent Principal").
        /// </summary>
        public List<AADObjectModel> AzOwnersToAdd { get; set; } = new List<AADObjectModel>();
        /// <summary>
        /// List of AAD principals requested for removal. <br/>
        /// Approved requests will have their LinuxPrincipal removed (Also called "Parent Principal").
        /// </summary>
        public List<AADObjectModel> AADOwnersToRemove { get; set; } = new List<AADObjectModel>();
        /// <summary>
        /// List of Azure RBAC Scopes having access to the given rule - requested for removal.<br/>
        /// Approved requests will have their LinuxPrincipal removed (Also called "Parent Principal").
        /// </summary>
        public List<AADObjectModel> AzOwnersToRemove { get; set; } = new List<AADObjectModel>();
        /// <summary>
        /// List of ClouddInit override policies attached to this endpoint policy, to be added.
        /// </summary>
        public List<AzureApprovalPolicyModel> PoliciesToAdd { get; set; } = new List<AzureApprovalPolicyModel>();
        /// <summary>
        /// List of ClouddInit override policies attached to this endpoint policy, to be removed.
        /// </summary>
        public List<AzureApprovalPolicyModel> PoliciesToRemove { get; set; } = new List<AzureApprovalPolicyModel>();
        /// <summary>
        /// List of ClouddInit override policies attached to this endpoint policy, to be edited.
        /// </summary>
        public List<DBAzApprovalPolicyChangeReqModel> PoliciesToEdit { get; set; } = new List<DBAzApprovalPolicyChangeReqModel>();
        /// <summary>
        /// The authorized user approving this access request.
        /// </summary>
        public string? Approver { get; set; }
        /// <summary>
        /// When the request was approved if submitted for approval.
        /// </summary>
        public DateTime? DateApproved { get; set; }
        /// <summary>
        /// True if approved, False if denied. Pending if null.
        /// </summary>
        public bool? Approved { get; set; }

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor object using request created in the database.
        /// </summary>
        /// <param name="dbRequest">The request in the database - DBAzPolicyChangeRequestModel</param>
        public AzPolicyChangeReqModel(DBAzPolicyChangeRequestModel dbRequest)
        {
            // The list properties are initialized before this body runs, so the Add calls below
            // never see null lists. This is the only constructor, so a database record is always
            // required.
            RequestId = dbRequest.RequestId;
            DateCreated = dbRequest.DateCreated;
            PolicyId = dbRequest.PolicyId;
            ScopeID = dbRequest.ScopeID;
            ActionPerformed = dbRequest.ActionPerformed;
            RequesterOid = dbRequest.RequesterOid;
            Requester = dbRequest.Requester;
            AutoAddPrincipalstoVMs = dbRequest.AutoAddPrincipalstoVMs;
            NotificationEmail = dbRequest.NotificationEmail;
            TenantId = dbRequest.TenantID;
            NewPolicyName = dbRequest.NewPolicyName;
            NewCAPubKey = dbRequest.NewCAPubKey;
            NewCertType = dbRequest.NewCertType;
            NewNotificationEmail = dbRequest.NewNotificationEmail;
            // OwnersToAdd uses the format "id,type;id,type". For example, "a1,RBAC ACL;b2,User"
            // puts a1 into AzOwnersToAdd and b2 into AADOwnersToAdd. Every entry needs a comma: an
            // entry without one, including the empty entry left by a trailing ";", throws
            // IndexOutOfRangeException. Text after a second comma is ignored.
            if (!String.IsNullOrWhiteSpace(dbRequest.OwnersToAdd))
            {
                foreach (var x in dbRequest.OwnersToAdd.Split(";"))
                {
                    // The type comparison ignores case, so "rbac acl" also counts as an Azure RBAC
                    // scope.
                    if (AppConstants.RBACACL.Equals(x.Split(',')[1], StringComparison.InvariantCultureIgnoreCase))
                    {
                        AzOwnersToAdd.Add(new AADObjectModel(x.Split(',')[0], x.Split(',')[1]));
                    }

                    else
                    {
                        AADOwnersToAdd.Add(new AADObjectModel(x.Split(',')[0], x.Split(',')[1]));
                    }
                }
            }
            // Same "id,type;" format and comma rule as OwnersToAdd.
            if (!string.IsNullOrWhiteSpace(dbRequest.OwnersToRemove))
            {
                foreach (var x in dbRequest.OwnersToRemove.Split(";"))
                {
                    if (AppConstants.RBACACL.Equals(x.Split(',')[1], StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.AzOwnersToRemove.Add(new AADObjectModel(x.Split(',')[0], x.Split(',')[1]));
                    }
                    else
                    {
                        this.AADOwnersToRemove.Add(new AADObjectModel(x.Split(',')[0], x.Split(',')[1]));
                    }
                }


            }
            // Entries are whole JSON objects joined by ";np;". The separator must never appear
            // inside the JSON text, or the split cuts an object in two and deserialization fails.
            if (!String.IsNullOrWhiteSpace(dbRequest.PoliciesToAdd))
            {
                foreach (var x in dbRequest.PoliciesToAdd.Split(";np;"))
                {
                    // Read with Newtonsoft.Json, so its default matching rules apply, not the
                    // System.Text.Json attributes used elsewhere. A piece containing only "null"
                    // adds a null element.
                    PoliciesToAdd.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<AzureApprovalPolicyModel>(x));
                }
            }
            if (!string.IsNullOrWhiteSpace(dbRequest.PoliciesToRemove))
            {
                foreach (var x in dbRequest.PoliciesToRemove.Split(";np;"))
                {
                    PoliciesToRemove.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<AzureApprovalPolicyModel>(x));
                }
            }
            if (!string.IsNullOrWhiteSpace(dbRequest.PoliciesToEdit))
            {
                foreach (var x in dbRequest.PoliciesToEdit.Split(";np;"))
                {
                    PoliciesToEdit.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<DBAzApprovalPolicyChangeReqModel>(x));
                }
            }
            // The approval fields are copied as stored. A null Approved means the request is still
            // pending.
            Approver = dbRequest.Approver;
            DateApproved = dbRequest.DateApproved;
            Approved = dbRequest.Approved;
        }

        #endregion
    }
}
