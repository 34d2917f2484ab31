namespace velvevexShared.Models
{
    /// <summary>
    /// The client's sign-in settings.
    /// </summary>
    public static class LocalAppConstants
    {
        public const string ClientId = "5f1c8a52-3d4e-4b7a-9c1e-2a6b8d0f4e73";
        public const string RedirectUri = "http://localhost";
        /// <summary>
        /// The MSAL authority; VALVOTRA_AUTHORITY points it elsewhere.
        /// </summary>
        public static string Authority => Environment.GetEnvironmentVariable("VALVOTRA_AUTHORITY") ?? "https://login.microsoftonline.com/organizations";
        /// <summary>
        /// The portal API's scope.
        /// </summary>
        public static readonly string[] AppScopes = { $"api://{ClientId}/access_as_user" };
        public static readonly string[] ARMScopes = { "https://management.azure.com/user_impersonation" };
    }
}
