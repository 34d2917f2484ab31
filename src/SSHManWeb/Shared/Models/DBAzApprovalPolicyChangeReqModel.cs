/*
 * Computes what changed between two versions of one approval policy and holds the result as a
 * change request. The constructor rejects two policies with different ids. It keeps the name and
 * certificate length only when they changed. It splits each collection into a "New" list of items
 * found only in the new policy and a "Remmove" list of items found only in the old one.
 * IsDifferent becomes true when the name or length changed or any of these lists is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBAzApprovalPolicyChangeReqModel
    {
        /// <summary>
        /// Leaves PolicyId null, NewPolicyName empty, NewMaxCertLength 0, IsDifferent false and
        /// every list empty.
        /// </summary>
        public DBAzApprovalPolicyChangeReqModel()
        {

        }
        public DBAzApprovalPolicyChangeReqModel(AzureApprovalPolicyModel oldPolicy, AzureApprovalPolicyModel newPolicy)
        {
            // Ids are checked before any field is copied. Both policies, their PolicyId and
            // PolicyName, and every list compared below must be non-null, or a
            // NullReferenceException follows.
            if (!oldPolicy.PolicyId.Equals(newPolicy.PolicyId))
            {
                throw new ArgumentException("Policy objects have to have same Policy Id");
            }
            PolicyId = oldPolicy.PolicyId;
            // When the name is unchanged, NewPolicyName keeps its empty-string default, so an
            // empty value here stands for an unchanged name.
            if (!oldPolicy.PolicyName.Equals(newPolicy.PolicyName))
            {
                NewPolicyName = newPolicy.PolicyName;
                IsDifferent = true;
            }
            // A NewMaxCertLength of 0 means the length is unchanged. A change to a length of 0
            // still sets IsDifferent.
            if (!oldPolicy.MaxCertLength.Equals(newPolicy.MaxCertLength))
            {
                IsDifferent = true;
                NewMaxCertLength = newPolicy.MaxCertLength;
            }
            else
            {
                NewMaxCertLength = 0;
            }
            
            // Each pair of lines is a set difference by ObjectId that checks every item against
            // every item of the other list. Example: old {A, B} and new {B, C} give New = {C} and
            // Remmove = {A}, and B appears in neither. Objects with the same ObjectId are not
            // compared further, so a changed FriendlyName alone adds no entry. An id listed twice
            // in the new list and absent from the old one yields two entries.
            NewAutoApprovalAADRequirenments = newPolicy.AutoApprovalAADRequirenments.Where(p => oldPolicy.AutoApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveAutoApprovalAADRequirenments = oldPolicy.AutoApprovalAADRequirenments.Where(p => newPolicy.AutoApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            NewManualApprovalAADRequirenments = newPolicy.ManualApprovalAADRequirenments.Where(p => oldPolicy.ManualApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveManualApprovalAADRequirenments = oldPolicy.ManualApprovalAADRequirenments.Where(p => newPolicy.ManualApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            NewAutoApprovalRBACRequirenments = newPolicy.AutoApprovalRBACRequirenments.Where(p => oldPolicy.AutoApprovalRBACRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveAutoApprovalRBACRequirenments = oldPolicy.AutoApprovalRBACRequirenments.Where(p => newPolicy.AutoApprovalRBACRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            NewManualApprovalRBACRequirenments = newPolicy.ManualApprovalRBACRequirenments.Where(p => oldPolicy.ManualApprovalRBACRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveManualApprovalRBACRequirenments = oldPolicy.ManualApprovalRBACRequirenments.Where(p => newPolicy.ManualApprovalRBACRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
             NewApprovers = newPolicy.Approvers.Where(p => oldPolicy.Approvers.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveApprovers = oldPolicy.Approvers.Where(p => newPolicy.Approvers.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            // Principals and extension strings are matched with Equals instead of ObjectId. For
            // the strings this is ordinal and case-sensitive, so old "abc" and new "ABC" count as
            // one removal and one addition.
            NewValidPrincipals = newPolicy.ValidPrincipals.Where(p => oldPolicy.ValidPrincipals.All(p2 => !(p2.Equals(p)))).ToList();
            RemmoveValidPrincipals = oldPolicy.ValidPrincipals.Where(p => newPolicy.ValidPrincipals.All(p2 => !(p2.Equals(p)))).ToList();
            NewDefaultExtensions = newPolicy.DefaultExtensions.Where(p => oldPolicy.DefaultExtensions.All(p2 => !(p2.Equals(p)))).ToList();
            RemmoveDefaultExtensions = oldPolicy.DefaultExtensions.Where(p => newPolicy.DefaultExtensions.All(p2 => !(p2.Equals(p)))).ToList();
            // ORs in the result of the name and length checks, so a true set there is never
            // cleared. Otherwise any non-empty New or Remmove list makes the request different.
            IsDifferent = IsDifferent || NewAutoApprovalAADRequirenments.Count > 0 || RemmoveAutoApprovalAADRequirenments.Count > 0 || NewManualApprovalAADRequirenments.Count > 0 || RemmoveManualApprovalAADRequirenments.Count > 0 || NewAutoApprovalRBACRequirenments.Count > 0 || RemmoveAutoApprovalRBACRequirenments.Count > 0
                || NewManualApprovalRBACRequirenments.Count > 0 || RemmoveManualApprovalRBACRequirenments.Count > 0 || NewApprovers.Count > 0 || RemmoveApprovers.Count > 0 || NewValidPrincipals.Count > 0 || RemmoveValidPrincipals.Count > 0 || NewDefaultExtensions.Count > 0 || RemmoveDefaultExtensions.Count > 0;
        }
        public bool IsDifferent { get; set; }
        public string PolicyId { get; set; }
        public string NewPolicyName { get; set; } = string.Empty;
        public List<AADObjectModel> NewAutoApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> NewManualApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> NewAutoApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> NewManualApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        public int NewMaxCertLength { get; set; }
        public List<AADObjectModel> NewApprovers { get; set; } = new List<AADObjectModel>();
        public List<LinuxPrincipalModel> NewValidPrincipals { get; set; } = new List<LinuxPrincipalModel>();
        public List<string> NewDefaultExtensions { get; set; } = new List<string>();

        public List<AADObjectModel> RemmoveAutoApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveManualApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveAutoApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveManualApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveApprovers { get; set; } = new List<AADObjectModel>();
        public List<LinuxPrincipalModel> RemmoveValidPrincipals { get; set; } = new List<LinuxPrincipalModel>();
        public List<string> RemmoveDefaultExtensions { get; set; } = new List<string>();
    }
}
