// Stand-in for the portal server's database and certificate authority: the policies, users and
// Azure data come from data.json, requests are kept in memory, certificates are signed by a
// local CA through ssh-keygen.
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using SSHManWeb.Shared.Models;

namespace Portal;

public class StubUser
{
    public string ObjectId { get; set; }
    public string Name { get; set; }
    public string GivenName { get; set; }
    public string FamilyName { get; set; }
    public string UserPrincipalName { get; set; }
    /// <summary>
    /// False: the sign-in refuses this user a token for Azure Resource Manager.
    /// </summary>
    public bool ArmConsent { get; set; } = true;
}

public class PortalData
{
    public string TenantId { get; set; }
    public List<StubUser> Users { get; set; } = new();
    public List<AADGroupPolicyModel> HybridPolicies { get; set; } = new();
    public List<AzurePolicyModel> AzurePolicies { get; set; } = new();
    public List<SubscriptionValue> Subscriptions { get; set; } = new();
    public List<ARMProperties> RoleAssignments { get; set; } = new();
    public string LatestVersion { get; set; }
    public APIResultModel BannerHealth { get; set; }
}

/// <summary>
/// An endpoint a user may reach, with the rows it came from.
/// </summary>
public record Grant(AvailableEndpointModel Endpoint, DBApprovalPolicyModel ApprovalPolicy);

public class PortalState
{
    private readonly string _caKey;

    public PortalState(string dataPath, string caKey)
    {
        Data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(dataPath));
        _caKey = caKey;
    }

    public PortalData Data { get; }
    /// <summary>
    /// Requests arrive in parallel (the client's batch connect): add under a lock on the list.
    /// </summary>
    public List<DBAccessRequestModel> Requests { get; } = new();

    /// <summary>
    /// The user named by the bearer token's oid when the token is for that audience, else null.
    /// </summary>
    public StubUser UserFromRequest(HttpRequest request, string audience)
    {
        string header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer "))
        {
            return null;
        }
        try
        {
            JsonElement claims = SignIn.ReadJwt(header.Substring(7));
            return claims.GetProperty("aud").GetString() == audience
                ? Data.Users.FirstOrDefault(u => u.ObjectId == claims.GetProperty("oid").GetString())
                : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The user's Owner and Contributor scopes, as the client reads them from ARM.
    /// </summary>
    public List<string> ScopesOf(StubUser user)
    {
        return Data.RoleAssignments.Where(r => r.PrincipalId == user.ObjectId
            && (r.RoleDefinitionId.EndsWith(AppConstants.RBACOWNERID) || r.RoleDefinitionId.EndsWith(AppConstants.RBACCONTRIBUTORID)))
            .Select(r => r.Scope).ToList();
    }

    private static bool Covers(string outer, string inner)
    {
        return inner.Equals(outer, StringComparison.OrdinalIgnoreCase) || inner.StartsWith(outer + "/", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Endpoints the user may reach: the hybrid policies that name the user in an auto or manual
    /// requirement, and the Azure policies under the given scopes that name the user or a role the
    /// user holds there, built from the policies' stored rows.
    /// </summary>
    public List<Grant> GrantsFor(StubUser user, IEnumerable<string> scopes)
    {
        var grants = new List<Grant>();
        foreach (AADGroupPolicyModel policy in Data.HybridPolicies)
        {
            var rows = new DBAADGroupFullPolicyModel(policy, Data.TenantId);
            AddGrants(grants, rows.PolicyACLs.Where(a => a.ObjectId == user.ObjectId), rows.AADGroupApprovalPolicies, rows.LinuxPrincipals, rows.Endpoints);
        }
        foreach (AzurePolicyModel policy in Data.AzurePolicies.Where(p => scopes.Any(s => Covers(s, p.ScopeGuid))))
        {
            var rows = new DBFullAzPolicyModel(policy, Data.TenantId);
            AddGrants(grants, rows.PolicyACLs.Where(a => a.ObjectId == user.ObjectId
                || (a.ObjectType == AppConstants.RBACACL && Data.RoleAssignments.Any(r => r.PrincipalId == user.ObjectId && r.RoleDefinitionId.EndsWith(a.ObjectId) && Covers(r.Scope, policy.ScopeGuid)))),
                rows.ApprovalPolicies, rows.LinuxPrincipals, rows.Endpoints);
        }
        return grants.DistinctBy(g => g.Endpoint).ToList();
    }

    private static void AddGrants(List<Grant> grants, IEnumerable<DBPolicyACLsModel> acls, List<DBApprovalPolicyModel> approvalPolicies, List<DBLinuxPrincipalModel> principals, List<DBEndpointModel> endpoints)
    {
        foreach (DBPolicyACLsModel acl in acls.Where(a => a.Role == AppConstants.AUTOAPPROVED || a.Role == AppConstants.MANUALAPPROVED))
        {
            DBApprovalPolicyModel approvalPolicy = approvalPolicies.First(p => p.PolicyId == acl.ParentPolicyId);
            foreach (DBLinuxPrincipalModel principal in principals.Where(p => p.ParentPolicyId == acl.ParentPolicyId))
            {
                foreach (DBEndpointModel endpoint in endpoints)
                {
                    grants.Add(new Grant(new AvailableEndpointModel(principal, endpoint, approvalPolicy, acl.Role == AppConstants.AUTOAPPROVED), approvalPolicy));
                }
            }
        }
    }

    /// <summary>
    /// Signs the user's public key as an OpenSSH user certificate for the principal, valid until
    /// the given time. Returns the certificate line and its serial.
    /// </summary>
    public (string, ulong) Sign(string publicKey, string principal, string keyId, DateTime validUntilUtc)
    {
        string folder = Directory.CreateTempSubdirectory("portal-sign").FullName;
        try
        {
            string keyFile = Path.Combine(folder, "user.pub");
            File.WriteAllText(keyFile, publicKey + "\n");
            ulong serial = (ulong)Random.Shared.NextInt64(1, long.MaxValue);
            int minutes = Math.Max(1, (int)Math.Ceiling((validUntilUtc - DateTime.UtcNow).TotalMinutes));
            using Process signer = Process.Start(new ProcessStartInfo("ssh-keygen", new[] { "-q", "-s", _caKey, "-I", keyId, "-n", principal, "-V", $"-1m:+{minutes}m", "-z", serial.ToString(), keyFile }) { RedirectStandardError = true });
            string error = signer.StandardError.ReadToEnd();
            signer.WaitForExit();
            if (signer.ExitCode != 0)
            {
                throw new InvalidOperationException(error);
            }
            return (File.ReadAllText(Path.Combine(folder, "user-cert.pub")).Trim(), serial);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
