/*
 * Expands one AzurePolicyModel into the rows that store it: the policy row, one row per approval
 * policy, access-control rows for requirements, approvers and owners, and Linux principal rows.
 * Each ACL row gets a role label, two policy ids, the type "AzurePolicy" and the scope. Example:
 * one approval policy with two auto-approval AAD requirements, one approver and one principal,
 * plus two owners, yields one approval row, five ACL rows and one principal row.
 */
using System.Collections.Generic;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBFullAzPolicyModel
    {
        public DBFullAzPolicyModel()
        {
        }
        public DBFullAzPolicyModel(AzurePolicyModel azurePolicy, string tenantID)
        {
            DBAzurePolicy = new DBAzurePolicyModel(azurePolicy, tenantID);
            // ApprovalPolicies and Owners are enumerated without null checks, so both must be
            // non-null. The lists inside each approval policy may be null, and null lists are
            // skipped.
            foreach(AzureApprovalPolicyModel approvalPolicy in azurePolicy.ApprovalPolicies)
            {
                ApprovalPolicies.Add(new DBApprovalPolicyModel(approvalPolicy, azurePolicy.AzPolicyId, tenantID));
                if (approvalPolicy.AutoApprovalAADRequirenments !=null)
                {
                    foreach (var acl in approvalPolicy.AutoApprovalAADRequirenments)
                    {
                        // AAD requirements here and RBAC requirements below get the same
                        // "AutoApproved" or "ManualApproved" label.
                        PolicyACLs.Add(new DBPolicyACLsModel(acl, tenantID, "AutoApproved", approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
                    }
                }
                   

                if (approvalPolicy.ManualApprovalAADRequirenments != null)
                {
                    foreach (var acl in approvalPolicy.ManualApprovalAADRequirenments)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(acl, tenantID, "ManualApproved", approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
                    }
                }

                if (approvalPolicy.AutoApprovalRBACRequirenments != null)
                {
                    foreach (var acl in approvalPolicy.AutoApprovalRBACRequirenments)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(acl, tenantID, "AutoApproved", approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
                    }
                }

                if (approvalPolicy.ManualApprovalRBACRequirenments != null)
                {
                    foreach (var acl in approvalPolicy.ManualApprovalRBACRequirenments)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(acl, tenantID, "ManualApproved", approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
                    }
                }

                if (approvalPolicy.Approvers != null)
                {
                    foreach (var acl in approvalPolicy.Approvers)
                    {
                        PolicyACLs.Add(new DBPolicyACLsModel(acl, tenantID, "Approver", approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
                    }
                }


                if (approvalPolicy.ValidPrincipals != null)
                {
                    foreach (var p in approvalPolicy.ValidPrincipals)
                    {
                        // Principal rows get the approval policy as parent and the Azure policy as
                        // grandparent, following the parameter order of the DBLinuxPrincipalModel
                        // constructor.
                        LinuxPrincipals.Add(new DBLinuxPrincipalModel(p, tenantID, approvalPolicy.PolicyId, azurePolicy.AzPolicyId, "AzurePolicy"));
                    }
                }
            }
            foreach(var owner in azurePolicy.Owners)
            {
                // Owners belong to the Azure policy itself, so its id fills both policy-id
                // positions, where the approval-level rows pass the approval policy id first.
                PolicyACLs.Add(new DBPolicyACLsModel(owner, tenantID, "Owner", azurePolicy.AzPolicyId, azurePolicy.AzPolicyId, "AzurePolicy", azurePolicy.ScopeGuid));
            }
            // Endpoints are taken as they are, with no per-endpoint conversion.
            Endpoints = azurePolicy.Endpoints;
        }
        public DBAzurePolicyModel DBAzurePolicy { get; set; }
        public List<DBApprovalPolicyModel> ApprovalPolicies { get; set; } = new List<DBApprovalPolicyModel>();
        public List<DBPolicyACLsModel> PolicyACLs { get; set; } = new List<DBPolicyACLsModel>();

        public List<DBEndpointModel> Endpoints{ get; set; } = new List<DBEndpointModel>();
        public List<DBLinuxPrincipalModel> LinuxPrincipals{ get; set; } = new List<DBLinuxPrincipalModel>();
    }

}
