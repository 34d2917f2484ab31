using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    #region AKV search dataset
    /// <summary>
    /// Model representing the response from the Azure Resource manager API.
    /// </summary>
    public class ARMAKVResultModel
    {
        [JsonPropertyName("value")]
        public AKVResultChild[] Value { get; set; }
        /// <summary>
        /// Null on the last page. When set, fetching it returns the next page of results.
        /// </summary>
        [JsonPropertyName("nextLink")]
        public string NextLink { get; set; }
    }

    /// <summary>
    /// AKV or HSM Azure Resource
    /// </summary>
    public class AKVResultChild
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("type")]
        public string Type { get; set; }
        [JsonPropertyName("location")]
        public string Location { get; set; }
        [JsonPropertyName("WeHaveAccess")]
        public bool WeHaveAccess { get; set; }
    }
    #endregion
}
