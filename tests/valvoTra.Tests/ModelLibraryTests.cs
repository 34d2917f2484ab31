/*
 * Checks, through xUnit facts, how the shared model types convert between the editing shapes and
 * flat stored rows. The helpers build a hybrid or Azure policy tree, which is flattened into
 * policy, approval, ACL, principal and endpoint rows. Edited approval policies become diff
 * objects. Stored change requests and VM query rows are parsed back into models. Issued
 * certificates become access rows and responses, and admin views are built from tenant data. Each
 * helper call builds fresh objects, so facts share no state and may mutate what they get.
 */
using SSHManWeb.Shared.Models;
using Xunit;

namespace valvoTra.Tests;

/// <summary>
/// The model library's conversion constructors, as the portal server calls them.
/// </summary>
public class ModelLibraryTests
{
    /// <summary>
    /// The friendly name is the id plus "-name", so "g1" becomes "g1-name"; line-by-line row checks
    /// can then tell whether a stored ACL kept the name.
    /// </summary>
    private static AADObjectModel Obj(string id, string type) => new(id, id + "-name", type);
    /// <summary>
    /// The diff fact flips Sudo on a copy of this principal to show that a changed principal counts
    /// as both removed and added.
    /// </summary>
    private static LinuxPrincipalModel Principal(string name, bool sudo) => new() { PrincipalName = name, Sudo = sudo };

    /// <summary>
    /// Builds a two-level tree. The approval policy holds one object in each requirement list, one
    /// approver and one sudo principal. The parent holds one owner and two endpoints. The facts
    /// below key their expected counts and orders on exactly these members.
    /// </summary>
    private static AADGroupPolicyModel HybridPolicy()
    {
        var approval = new AADGroupApprovalPolicyModel
        {
            PolicyName = "ops",
            MaxCertLength = 8,
            DefaultExtensions = new() { "permit-pty" },
            AutoApprovalAADRequirenments = new() { Obj("g1", "Group") },
            ManualApprovalAADRequirenments = new() { Obj("u2", "User") },
            Approvers = new() { Obj("u3", "User") },
            ValidPrincipals = new() { Principal("deploy", true) }
        };
        return new AADGroupPolicyModel
        {
            PolicyName = "hybrid",
            Owners = new() { Obj("u1", "User") },
            Endpoints = new() { "10.0.0.1", "host.example" },
            Policies = new() { approval }
        };
    }

    [Fact]
    public void HybridPolicyIsStoredAsRowsWithParentsAndRoles()
    {
        var policy = HybridPolicy();
        // The id is read before conversion, so the assertions prove that rows reuse the model ids
        // rather than minting new ones.
        var approvalId = policy.Policies[0].PolicyId;

        var rows = new DBAADGroupFullPolicyModel(policy, "tenant");

        Assert.Equal(policy.PolicyId, rows.dBAADGroupPolicy.PolicyId);
        // Count and value are joined into one string so one assertion checks both: one approval
        // row, and its length 8 comes from MaxCertLength.
        Assert.Equal("1,8", $"{rows.AADGroupApprovalPolicies.Count},{rows.AADGroupApprovalPolicies[0].MaxCertLength}");
        Assert.Equal(policy.PolicyId, rows.AADGroupApprovalPolicies[0].ParentPolicyId);
        // ACL rows come in a fixed order: the approval policy's auto, manual and approver lists,
        // then the parent's owners.
        Assert.Equal(new[] { "AutoApproved", "ManualApproved", "Approver", "Owner" }, rows.PolicyACLs.Select(a => a.Role));
        // The first three ACLs belong to the approval policy, so their parent is the approval id
        // and their grandparent is the hybrid id.
        Assert.All(rows.PolicyACLs.Take(3), a => Assert.Equal((approvalId, policy.PolicyId), (a.ParentPolicyId, a.GrandparentPolicyID)));
        // Owners hang directly on the hybrid policy, so both parent and grandparent fields hold
        // its id.
        Assert.Equal((policy.PolicyId, policy.PolicyId), (rows.PolicyACLs[3].ParentPolicyId, rows.PolicyACLs[3].GrandparentPolicyID));
        // Turning an ACL row back into an object model must restore the friendly name set by the
        // helper.
        Assert.Equal("g1-name", new AADObjectModel(rows.PolicyACLs[0]).FriendlyName);
        Assert.Equal(("deploy", approvalId, policy.PolicyId), (rows.LinuxPrincipals[0].PrincipalName, rows.LinuxPrincipals[0].ParentPolicyId, rows.LinuxPrincipals[0].GrandparentPolicyID));
        // Endpoints keep their input order and attach to the hybrid policy, not to the approval
        // policy.
        Assert.Equal(new[] { "10.0.0.1", "host.example" }, rows.Endpoints.Select(e => e.Endpoint));
        Assert.All(rows.Endpoints, e => Assert.Equal(policy.PolicyId, e.ParentPolicyId));
    }

    [Fact]
    public void HybridPolicyNeedsTenantAndPolicy()
    {
        // A whitespace-only tenant id is refused with the same exception type as a null policy.
        Assert.Throws<ArgumentNullException>(() => new DBAADGroupFullPolicyModel(HybridPolicy(), " "));
        Assert.Throws<ArgumentNullException>(() => new DBAADGroupFullPolicyModel(null, "tenant"));
    }

    /// <summary>
    /// The auto-approval list holds the RBAC owner role object rather than a user or group. The
    /// manual list holds one user, and the single principal has no sudo.
    /// </summary>
    private static AzurePolicyModel AzurePolicy(string scopeType, string scope)
    {
        var policy = new AzurePolicyModel(true) { PolicyName = "az", ScopeType = scopeType, ScopeGuid = scope, SubscriptionID = "s" };
        policy.ApprovalPolicies.Add(new AzureApprovalPolicyModel
        {
            PolicyName = "az-ops",
            MaxCertLength = 4,
            AutoApprovalRBACRequirenments = new() { Obj(AppConstants.RBACOWNERID, AppConstants.RBACACL) },
            ManualApprovalAADRequirenments = new() { Obj("u2", "User") },
            ValidPrincipals = new() { Principal("azureuser", false) }
        });
        return policy;
    }

    [Fact]
    public void AzurePolicyIsStoredWithScopeParent()
    {
        var policy = AzurePolicy("Resource Group", "/subscriptions/abc/resourceGroups/rg1");

        var rows = new DBFullAzPolicyModel(policy, "tenant");

        // For a resource group scope, the parent is the subscription path before the
        // /resourceGroups segment.
        Assert.Equal("/subscriptions/abc", rows.DBAzurePolicy.ScopeParentGuid);
        // The order differs from the hybrid case: manual comes before auto. It ends with two Owner
        // rows, although the helper adds no owners itself.
        Assert.Equal(new[] { "ManualApproved", "AutoApproved", "Owner", "Owner" }, rows.PolicyACLs.Select(a => a.Role));
        // Every ACL carries the policy's full scope path, not its parent.
        Assert.All(rows.PolicyACLs, a => Assert.Equal("/subscriptions/abc/resourceGroups/rg1", a.Scope));
        Assert.Equal(policy.ApprovalPolicies[0].PolicyId, rows.LinuxPrincipals[0].ParentPolicyId);
        // A subscription scope is its own parent.
        Assert.Equal("/subscriptions/abc", new DBAzurePolicyModel(AzurePolicy("subscription", "/subscriptions/abc"), "t").ScopeParentGuid);
        // The lowercase "resourcegroups" segment must still be cut back to the subscription.
        Assert.Equal("/subscriptions/abc", new DBFullAzPolicyModel(AzurePolicy("Resource", "/subscriptions/abc/resourcegroups/rg1"), "t").DBAzurePolicy.ScopeParentGuid);
        // A management group scope is also kept as its own parent.
        Assert.Equal("/providers/Microsoft.Management/managementGroups/mg1", new DBAzurePolicyModel(AzurePolicy("ManagementGroup", "/providers/Microsoft.Management/managementGroups/mg1"), "t").ScopeParentGuid);
    }

    [Fact]
    public void ApprovalPolicyDiffsCompareDeepCopies()
    {
        var old = HybridPolicy().Policies[0];
        // Wrapping the approval policy in a parent and copying that parent yields an independent
        // copy. An unchanged copy must then diff as equal.
        var edited = new AADGroupPolicyModel(new AADGroupPolicyModel { Policies = new() { old } }).Policies[0];
        Assert.False(new DBAADGroupApprovalReqModel(old, edited).IsDifferent);

        // These edits go to the copy only; the original must keep Sudo true.
        edited.ValidPrincipals[0].Sudo = false;
        edited.Approvers.Add(Obj("u4", "User"));
        var diff = new DBAADGroupApprovalReqModel(old, edited);

        Assert.True(old.ValidPrincipals[0].Sudo);
        Assert.True(diff.IsDifferent);
        // An unchanged cert length is reported as 0.
        Assert.Equal(0, diff.NewMaxCertLength);
        // The principal whose Sudo changed appears once in the new list, with its new value.
        Assert.False(diff.NewValidPrincipals.Single().Sudo);
        // The same principal appears once in the removal list, with its old value.
        Assert.True(diff.RemmoveValidPrincipals.Single().Sudo);
        Assert.Equal("u4", diff.NewApprovers.Single().ObjectId);
        // Diffing against a fresh, unrelated approval policy must throw ArgumentException.
        Assert.Throws<ArgumentException>(() => new DBAADGroupApprovalReqModel(old, new AADGroupApprovalPolicyModel()));

        var azOld = AzurePolicy("Subscription", "/subscriptions/abc").ApprovalPolicies[0];
        // The same copy-through-parent trick gives an independent Azure approval policy.
        var azNew = new AzurePolicyModel(new AzurePolicyModel { ApprovalPolicies = new() { azOld } }).ApprovalPolicies[0];
        azNew.AutoApprovalRBACRequirenments.Clear();
        azNew.MaxCertLength = 12;
        var azDiff = new DBAzApprovalPolicyChangeReqModel(azOld, azNew);
        // Clearing the single RBAC entry counts as one removal, and the new length 12 is carried
        // over.
        Assert.Equal((true, 12, 1), (azDiff.IsDifferent, azDiff.NewMaxCertLength, azDiff.RemmoveAutoApprovalRBACRequirenments.Count));
        Assert.Single(azOld.AutoApprovalRBACRequirenments);
        Assert.Throws<ArgumentException>(() => new DBAzApprovalPolicyChangeReqModel(azOld, new AzureApprovalPolicyModel()));
    }

    [Fact]
    public void StoredAzurePolicyChangeRequestSplitsOwnersAndPolicies()
    {
        var added = AzurePolicy("Subscription", "/subscriptions/abc").ApprovalPolicies[0];
        // Owners are stored as "id,type" pairs joined by ';'. Policies are stored as JSON objects
        // joined by ";np;".
        var stored = new DBAzPolicyChangeRequestModel
        {
            OwnersToAdd = "a1,rbac acl;b2,User",
            OwnersToRemove = "c3,Group",
            PoliciesToAdd = Newtonsoft.Json.JsonConvert.SerializeObject(added) + ";np;" + Newtonsoft.Json.JsonConvert.SerializeObject(new AzureApprovalPolicyModel { PolicyName = "second" })
        };

        var request = new AzPolicyChangeReqModel(stored);

        // The type "rbac acl" routes owner a1 to the Azure list.
        Assert.Equal("a1", request.AzOwnersToAdd.Single().ObjectId);
        // The type "User" routes owner b2 to the AAD list.
        Assert.Equal("b2", request.AADOwnersToAdd.Single().ObjectId);
        Assert.Equal("c3", request.AADOwnersToRemove.Single().ObjectId);
        // Policy ids survive the JSON round trip, in stored order.
        Assert.Equal(new[] { added.PolicyId, request.PoliciesToAdd[1].PolicyId }, request.PoliciesToAdd.Select(p => p.PolicyId));
        Assert.Equal("azureuser", request.PoliciesToAdd[0].ValidPrincipals[0].PrincipalName);
        Assert.Equal("second", request.PoliciesToAdd[1].PolicyName);
        // A trailing ';' is expected to throw IndexOutOfRangeException, so stored strings must not
        // end with an empty pair.
        Assert.Throws<IndexOutOfRangeException>(() => new AzPolicyChangeReqModel(new DBAzPolicyChangeRequestModel { OwnersToAdd = "a1,User;" }));
    }

    [Fact]
    public void ResourceGraphRowBecomesEndpoint()
    {
        var policy = new DBAzurePolicyModel { PolicyId = "p", TenantId = "t" };
        // Column 0 is the resource id, from which the subscription and resource group are parsed.
        // Column 1 becomes the VM name, column 3 the endpoint address and column 4 the FQDN.
        var row = new[] { "/subscriptions/abc/resourceGroups/rg1/providers/Microsoft.Compute/virtualMachines/vm1", "vm1", "Linux", "20.1.2.3", "vm1.example", "eastus" };

        var vm = new AzureVMResource(row, policy);
        var endpoint = new DBEndpointModel(vm);

        Assert.Equal(("abc", "rg1"), (vm.SubID, vm.ResourceGroup));
        // The policy id, tenant and type come from the policy row passed to the VM resource. A new
        // endpoint starts with AddedPolicyCert false.
        Assert.Equal(("20.1.2.3", "vm1.example", "vm1", "p", "t", "AzurePolicy", false), (endpoint.Endpoint, endpoint.FQDN, endpoint.AzureVMName, endpoint.ParentPolicyId, endpoint.TenantId, endpoint.PolicyType, endpoint.AddedPolicyCert));
        // With only five columns, ResourceID stays null instead of throwing.
        Assert.Null(new AzureVMResource(row.Take(5).ToArray(), policy).ResourceID);
    }

    [Fact]
    public void IssuedCertificateIsRecorded()
    {
        // The lowercase "autoapproved" status is expected to be recorded as approver
        // "AutoApproved".
        var internalCert = new InternalCertAccessResponseModel
        {
            AccessStatus = "autoapproved",
            Certificate = "ssh-rsa-cert-v01@openssh.com AAAA",
            SerialNumber = 42,
            UserPublicKey = "ssh-rsa BBBB",
            Endpoints = new() { "h1", "h2" },
            CertExpirtyUTCTime = DateTime.UtcNow.AddHours(2),
            ParentPolicyID = "p",
            GrandParentPolicyID = "g",
            PolicyName = "ops",
            PolicyType = "HybridPolicy"
        };
        var user = new UserInfoFromClaimsModel { TenantId = "t", UserName = "Ada", UserGuid = "oid" };
        var request = new CertAccessRequestModel { LinuxPrincipal = "deploy", Endpoint = "h1", CertLength = 2, UserPublicKey = "ssh-rsa BBBB" };

        var row = new DBAccessRequestModel(internalCert, user, request, false);
        var response = new CertAccessResponseModel(internalCert, request);
        // The follow-up row reuses the earlier row's expiry and is flagged AditionalCert, even
        // though its response carries only endpoints.
        var later = new DBAccessRequestModel(row, new InternalCertAccessResponseModel { Endpoints = new() { "h1" } }, user, request);

        // Granted endpoints are stored comma-joined, "h1,h2".
        Assert.Equal(("h1,h2", "AutoApproved", 42ul, true), (row.EndpointsGrantedAccess, row.Approver, row.CertificateSerialNumber.Value, row.Approved.Value));
        // The 1.9-hour lower bound leaves slack for the time spent between building the cert and
        // asserting.
        Assert.InRange(row.ExpiryTime.Value, DateTime.UtcNow.AddHours(1.9), DateTime.UtcNow.AddHours(2));
        Assert.Equal((row.ExpiryTime, true), (later.ExpiryTime, later.AditionalCert));
        Assert.Equal((false, "deploy", internalCert.RequestId), (response.Denied, response.LinuxPrincipal, response.RequestId));
        // Reading the row back splits the comma list into separate endpoints.
        Assert.Equal(new[] { "h1", "h2" }, new CertAccessResponseModel(row).Endpoints);
        // An uppercase "DENIED" status still marks the response denied.
        Assert.True(new CertAccessResponseModel(new InternalCertAccessResponseModel { AccessStatus = "DENIED" }).Denied);
        Assert.Equal(42ul, new AuditGitHubAccessModel(new DBGitHubRequests(internalCert, user)).CertificateSerialNumber);
        Assert.Equal("AutoApproved", new AuditAccessRequestModel(row).Approver);

        var pending = new DBAccessRequestModel(new InternalCertAccessResponseModel { AccessStatus = "ManualApproved" }, user, request, false);
        // A manually approved request that is still pending has no expiry, approver or certificate
        // yet.
        Assert.Equal((null, null, null), (pending.ExpiryTime, pending.Approver, pending.Certificate));
        Assert.False(new AvailableEndpointModel(pending).AutoApproved);
        Assert.True(new AvailableEndpointModel(row).AutoApproved);
    }

    [Fact]
    public void AvailableEndpointsComeFromPolicyRowsAndAreDistinct()
    {
        var rows = new DBAADGroupFullPolicyModel(HybridPolicy(), "tenant");

        // Builds one entry per endpoint plus a duplicate of the first that differs only in the
        // final flag. Three entries reduced to two by Distinct show that equality ignores that
        // flag.
        var available = rows.Endpoints
            .Select(e => new AvailableEndpointModel(rows.LinuxPrincipals[0], e, rows.AADGroupApprovalPolicies[0], true))
            .Concat(new[] { new AvailableEndpointModel(rows.LinuxPrincipals[0], rows.Endpoints[0], rows.AADGroupApprovalPolicies[0], false) })
            .Distinct().ToList();

        Assert.Equal(2, available.Count);
        // Both MaxHours and HoursRequested take the approval policy's MaxCertLength of 8.
        Assert.Equal(("deploy", true, 8, 8, "ops", "HybridPolicy"), (available[0].LinuxPrincipal, available[0].Sudo, available[0].MaxHours, available[0].HoursRequested, available[0].PolicyName, available[0].PolicyType));
        Assert.Equal((rows.AADGroupApprovalPolicies[0].PolicyId, rows.dBAADGroupPolicy.PolicyId), (available[0].PolicyId, available[0].GrandpaPolicyId));
        // FQDN takes part in equality, so a changed FQDN makes entries unequal.
        Assert.False(available[0].Equals(new AvailableEndpointModel(rows.LinuxPrincipals[0], rows.Endpoints[0], rows.AADGroupApprovalPolicies[0], true) { FQDN = "other" }));
    }

    [Fact]
    public void AdminViewsKeepVaultsOnlyWithBYOK()
    {
        var owner = new DBBillingOwners(new SaaSSubSubscription { id = "sub", purchaser = new SaaSSubPurchaser { objectId = "o1", emailId = "a@example.com" } });
        var tenant = new DBTenantInformationModel { SubscriptionID = "sub", TenantID = "t", AzureBilling = true, BillingOwners = new() { owner } };
        var vaults = new List<AKVModel> { new(new DBVaultUsageInformation { VaultVaultName = "kv", VaultLocation = "eastus" }) };

        // With BYOK off, the vault list passed in is dropped and the GitHub key is shown.
        var withoutByok = new AdminTenantInfoModel(tenant, new DBCAKeys { PublicKey = "ssh-rsa GH" }, vaults);
        tenant.BYOK = true;
        // With BYOK on and no keys row, the vaults are kept and GHPublicKey is an empty string,
        // not null.
        var withByok = new AdminTenantInfoModel(tenant, null, vaults);

        Assert.Empty(withoutByok.BYOKKeys);
        Assert.Equal(("ssh-rsa GH", true, true), (withoutByok.GHPublicKey, withoutByok.IsAzure, withoutByok.Exists));
        Assert.Equal(("kv", ""), (withByok.BYOKKeys.Single().VaultVaultName, withByok.GHPublicKey));
        // Billing owners become user objects whose friendly name is the purchaser's email.
        Assert.Equal(("o1", "a@example.com", "User"), (withByok.Owners[0].ObjectId, withByok.Owners[0].FriendlyName, withByok.Owners[0].ObjectType));
        Assert.True(new AvailableSubscriptionModel(tenant).BYOK);
        Assert.Same(tenant, new AdminDashboardModel(tenant).Subscription);
        // Billing owners compare by object id and subscription, as the next assertion shows by
        // changing only the subscription.
        Assert.Equal(owner, new DBBillingOwners(new AADObjectModel("o1", "User"), "sub"));
        Assert.NotEqual(owner, new DBBillingOwners(new AADObjectModel("o1", "User"), "other"));
        Assert.Equal(("User", "Group", "Service Principal"), (new AADObjectModel(new UserGraphModel { Id = "u" }).ObjectType, new AADObjectModel(new GroupGraphModel()).ObjectType, new AADObjectModel(new SPGraphModel()).ObjectType));
        // The role id is a subscription path followed by the RBAC owner id; the object model keeps
        // only that suffix.
        var role = new AADObjectModel(new ARMRole { Id = "/subscriptions/abc" + AppConstants.RBACOWNERID, Properties = new ARMRoleProperties { RoleName = "Owner" } });
        Assert.Equal((AppConstants.RBACOWNERID, "Owner", "RBAC ACL"), (role.ObjectId, role.FriendlyName, role.ObjectType));
    }
}
