using System.Net.Http.Headers;
using System.Text.Json;
using SSHManWeb.Shared.Models;
using SSHManWeb.Shared.Settings;

namespace valvoTra.Services
{
    /// <summary>
    /// Reads from Azure Resource Manager the scopes on which the user is Owner or Contributor.
    /// </summary>
    public class ARMService
    {
        private readonly HttpClient _httpClient;
        // ARM answers in camelCase and the ARM models carry no JSON names.
        private static readonly JsonSerializerOptions _armJson = new() { PropertyNameCaseInsensitive = true };

        public ARMService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Every subscription the token sees (following NextLink), then each one's role
        /// assignments for the user; the scope of each Owner or Contributor assignment, once.
        /// </summary>
        public async Task<List<ScopeInfoModel>> GetScopesUserOwnsAsync(string userObjectId, string armAccessToken)
        {
            var subscriptions = new List<SubscriptionValue>();
            string next = "https://management.azure.com/subscriptions?api-version=2020-01-01";
            while (!string.IsNullOrWhiteSpace(next))
            {
                ARMSubscriptionResultModel page = await GetAsync<ARMSubscriptionResultModel>(next, armAccessToken);
                subscriptions.AddRange(page.Value);
                next = page.NextLink;
            }

            var scopes = new List<ScopeInfoModel>();
            foreach (SubscriptionValue subscription in subscriptions)
            {
                ARMRBACResponseModel assignments = await GetAsync<ARMRBACResponseModel>($"https://management.azure.com{subscription.Id}/providers/Microsoft.Authorization/roleAssignments?api-version=2022-04-01&$filter=assignedTo('{userObjectId}')", armAccessToken);
                foreach (ARMACLs acl in assignments.Value.Where(a => a.Properties.RoleDefinitionId.EndsWith(AppConstants.RBACOWNERID) || a.Properties.RoleDefinitionId.EndsWith(AppConstants.RBACCONTRIBUTORID)))
                {
                    if (!scopes.Any(s => s.Scope == acl.Properties.Scope))
                    {
                        scopes.Add(new ScopeInfoModel { Scope = acl.Properties.Scope });
                    }
                }
            }
            return scopes;
        }

        private async Task<T> GetAsync<T>(string url, string token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using HttpResponseMessage response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(), _armJson);
        }
    }
}
