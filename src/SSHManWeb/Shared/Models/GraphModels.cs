using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// A user as Microsoft Graph returns it.
    /// </summary>
    public class UserGraphModel
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("userPrincipalName")]
        public string UserPrincipalName { get; set; }
    }

    /// <summary>
    /// A group as Microsoft Graph returns it.
    /// </summary>
    public class GroupGraphModel
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A service principal as Microsoft Graph returns it.
    /// </summary>
    public class SPGraphModel
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }
    }
}
