using Microsoft.Identity.Client;
using velvevexShared.Models;
using velvevexShared.Services;

namespace valvoTra.Services
{
    /// <summary>
    /// Sign-in through MSAL in the system browser. The token cache is kept in a file in the app
    /// folder, so signed-in accounts survive a restart.
    /// </summary>
    public static class AuthenticationService
    {
        private static IPublicClientApplication _app;

        private static string CacheFile => Path.Combine(FileService.AppFolder, "msal.cache");

        private static IPublicClientApplication App => _app ??= CreateApp();

        private static IPublicClientApplication CreateApp()
        {
            // The authority is not validated, since the setting may name a host that is not Microsoft's.
            IPublicClientApplication app = PublicClientApplicationBuilder.Create(LocalAppConstants.ClientId)
                .WithAuthority(LocalAppConstants.Authority, false)
                .WithRedirectUri(LocalAppConstants.RedirectUri)
                .Build();
            app.UserTokenCache.SetBeforeAccess(args =>
            {
                if (File.Exists(CacheFile))
                {
                    args.TokenCache.DeserializeMsalV3(File.ReadAllBytes(CacheFile));
                }
            });
            app.UserTokenCache.SetAfterAccess(args =>
            {
                if (args.HasStateChanged)
                {
                    Directory.CreateDirectory(FileService.AppFolder);
                    File.WriteAllBytes(CacheFile, args.TokenCache.SerializeMsalV3());
                }
            });
            return app;
        }

        public static Task<IEnumerable<IAccount>> GetExistingAccountsAsync()
        {
            return App.GetAccountsAsync();
        }

        /// <summary>
        /// An empty userName signs in interactively with account selection; otherwise the token
        /// comes silently for that cached account, or interactively with it as login hint when MSAL
        /// asks for interaction. Null when the sign-in service refuses.
        /// </summary>
        public static async Task<AuthenticationResult> GetTokenAsync(string userName, string[] scopes)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userName))
                {
                    return await App.AcquireTokenInteractive(scopes).WithPrompt(Prompt.SelectAccount).ExecuteAsync();
                }
                IAccount account = (await App.GetAccountsAsync()).FirstOrDefault(a => a.Username == userName);
                try
                {
                    return await App.AcquireTokenSilent(scopes, account).ExecuteAsync();
                }
                catch (MsalUiRequiredException)
                {
                    return await App.AcquireTokenInteractive(scopes).WithLoginHint(userName).ExecuteAsync();
                }
            }
            catch (MsalServiceException)
            {
                return null;
            }
        }

        public static async Task<string> Logout(string userName)
        {
            try
            {
                IAccount account = (await App.GetAccountsAsync()).FirstOrDefault(a => a.Username == userName);
                if (account == null)
                {
                    return $"{userName} is not signed in";
                }
                await App.RemoveAsync(account);
                return $"Successfully logged out {userName}";
            }
            catch (MsalException ex)
            {
                return ex.Message;
            }
        }
    }
}
