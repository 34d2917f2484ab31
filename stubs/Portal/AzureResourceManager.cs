// Stand-in for Azure Resource Manager: the subscriptions a user can see and the user's role
// assignments in one, from data.json, in ARM's camelCase JSON.
namespace Portal;

public static class AzureResourceManager
{
    public static void Map(WebApplication app)
    {
        // Unlike ARM, which rejects a request lacking api-version, both routes here never read it.
        app.MapGet("/subscriptions", (HttpRequest request, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, SignIn.ArmAudience);
            return user == null ? Results.Unauthorized() : Results.Json(new
            {
                value = state.Data.Subscriptions.Where(s => state.Data.RoleAssignments.Any(r => r.PrincipalId == user.ObjectId && r.Scope.StartsWith(s.Id))),
                nextLink = (string)null
            });
        });

        app.MapGet("/subscriptions/{subscriptionId}/providers/Microsoft.Authorization/roleAssignments", (string subscriptionId, HttpRequest request, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, SignIn.ArmAudience);
            string principal = request.Query["$filter"].ToString().Replace("assignedTo('", "").TrimEnd(')', '\'');
            return user == null ? Results.Unauthorized() : Results.Json(new
            {
                value = state.Data.RoleAssignments.Where(r => r.PrincipalId == principal && r.Scope.StartsWith($"/subscriptions/{subscriptionId}"))
                    .Select(r => new { properties = new { r.RoleDefinitionId, r.PrincipalId, r.Scope } })
            });
        });
    }
}
