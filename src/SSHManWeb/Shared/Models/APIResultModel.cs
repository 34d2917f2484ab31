/*
 * Carries a success flag and an optional message back from an API call. The one-argument and
 * parameterless constructors leave Message null, and the parameterless one leaves Success false.
 */
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class APIResultModel
    {
        public APIResultModel(bool success, string? message)
        {
            Success = success;
            Message = message;
        }

        public APIResultModel() { }
        public APIResultModel(bool success) { Success = success; }

        [JsonPropertyName("Success")]
        public Boolean Success { get; set; }

        [JsonPropertyName("Message")]
        public string? Message { get; set; }
    }
}
