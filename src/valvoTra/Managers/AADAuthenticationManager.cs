/*
 * Signs the user in and keeps the resulting state. It gets an app access token through
 * AuthenticationService, reusing a cached account when one exists, reads a display name out of
 * that token's payload, and fetches a second token for the ARMScopes set on demand. Tokens,
 * accounts and the user name are shared public properties. GetARMTokenAsync and GetAppTokenAsync
 * start authentication themselves when no app token is held, and LogoutAsync clears the state.
 * Exceptions from a sign-in with no cached account, and from name decoding, are logged to
 * Application Insights instead of propagating.
 */
using BlazorApplicationInsights;
using velvevexShared.Models;
using valvoTra.Models;
using valvoTra.Services;
using Microsoft.Identity.Client;
using System.Text;
using System.Text.Json;

namespace valvoTra.Managers
{
    public class AADAuthenticationManager
    {
        private IApplicationInsights _appInsights;
        /// <summary>
        /// Starts true so a caller sees loading until the first StartAuthenticationAsync finishes;
        /// each call sets it true again.
        /// </summary>
        public bool LoginLoading { get; set; } = true;

        public string UserName { get; set; } = string.Empty;
        public IEnumerable<IAccount> Accounts { get; set; } = null;
        public AuthenticationResult AppToken { get; set; } = null;

        public AuthenticationResult ARMToken { get; set; } = null;
        public AADAuthenticationManager(IApplicationInsights appInsights)
        {
            _appInsights = appInsights;
        }
        public async Task StartAuthenticationAsync(string userName = "")
        {
            LoginLoading = true;
            Accounts = await AuthenticationService.GetExistingAccountsAsync();
            // With no cached account, a token is requested with an empty user name; a failure
            // there is logged and leaves AppToken null for callers to test.
            if (Accounts == null || !Accounts.Any())
            {
                try
                {
                    AppToken = await AuthenticationService.GetTokenAsync(string.Empty, LocalAppConstants.AppScopes);
                }
                catch (Exception ex)
                {
                    Error error = new()
                    {
                        Name = "Error Authenticating",
                        Message = ex.Message,
                        Stack = ex.StackTrace
                    };
                    await _appInsights.TrackException(error);
                    AppToken = null;
                }
            }
            else if (!string.IsNullOrWhiteSpace(userName))
            {
                // An explicit user name picks that account among the cached ones.
                AppToken = await AuthenticationService.GetTokenAsync(userName, LocalAppConstants.AppScopes);
            }
            else
            {
                // Accounts is known non-empty here, so FirstOrDefault returns an account.
                AppToken = await AuthenticationService.GetTokenAsync(Accounts.FirstOrDefault().Username, LocalAppConstants.AppScopes);
            }
            // Also runs when AppToken is null, in which case it does nothing and UserName keeps
            // its previous value.
            await GetUserFromTokenAsync();
            LoginLoading = false;
        }

        public async Task GetARMTokenAsync()
        {
            if (AppToken == null)
            {
                await StartAuthenticationAsync();
                // If sign-in still yields no token, ARMToken is left as it was.
                if (AppToken == null) { return; }
            }
            // Requested for the same account that holds the app token.
            ARMToken = await AuthenticationService.GetTokenAsync(AppToken.Account.Username, LocalAppConstants.ARMScopes);
        }

        public async Task<string> GetAppTokenAsync()
        {
            if (AppToken == null)
            {
                await StartAuthenticationAsync();
                if (AppToken == null) { return ""; }
            }
            else
            {
                // A held token is not returned as is; each call requests again for the same
                // account.
                AppToken = await AuthenticationService.GetTokenAsync(AppToken.Account.Username, LocalAppConstants.AppScopes);
            }
            return AppToken.AccessToken;
        }

        public async Task<string> LogoutAsync()
        {
            var result = await AuthenticationService.Logout(AppToken.Account.Username);
            // State is cleared only when the returned text contains "Successfully"; otherwise
            // everything is kept and the message is still returned.
            if (result.Contains("Successfully"))
            {
                AppToken = null;
                ARMToken = null;
                UserName = string.Empty;
                Accounts = null;
            }
            return result;
        }
        private async Task GetUserFromTokenAsync()
        {
            if (AppToken != null)
            {
                try
                {
                    // Get the JWT Token payload, base64url as JWTs encode it
                    var base64 = AppToken.AccessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');

                    // Fix the padding on the string
                    var mod4 = base64.Length % 4;
                    // Base64 needs a length divisible by 4: a 10-character payload has mod4 2 and
                    // gets "==", an 11-character one gets "=".
                    if (mod4 > 0)
                    {
                        base64 += new string('=', 4 - mod4);
                    }

                    // Convert the token from base64 to readable text
                    var bytes = Convert.FromBase64String(base64);

                    // Get the JSON from the text
                    var json = Encoding.UTF8.GetString(bytes);

                    // Convert the token JSON string to a TokenModel object
                    var token = JsonSerializer.Deserialize<TokenModel>(json);

                    // Without a name claim, given and family names are joined; if both are missing
                    // this gives a single space.
                    if (string.IsNullOrWhiteSpace(token.name))
                    {
                        this.UserName = token.given_name + " " + token.family_name;
                    }
                    else
                    {
                        this.UserName = token.name;
                    }
                }
                catch (Exception ex)
                {
                    // On any decoding failure UserName keeps its previous value.
                    Error error = new()
                    {
                        Name = "Error Getting token information",
                        Message = ex.Message,
                        Stack = ex.StackTrace
                    };
                    await _appInsights.TrackException(error);
                }
            }
        }
    }

}
