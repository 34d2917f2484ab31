namespace SSHManWeb.Shared.Settings
{
    /// <summary>
    /// An Azure scope (subscription, resource group or resource) on which the user holds a role.
    /// </summary>
    public class ScopeInfoModel
    {
        public string Scope { get; set; }
    }
}
