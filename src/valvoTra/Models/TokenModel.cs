/*
 * Holds the claims of a decoded JWT payload, mapped by their JSON names, so the authentication
 * manager can read the user's name.
 */
using System.Text.Json.Serialization;

namespace valvoTra.Models
{
    public class TokenModel
    {
        [JsonPropertyName("aud")]
        public string aud { get; set; }
        [JsonPropertyName("iss")]
        public string iss { get; set; }
        /// <summary>
        /// iat, nbf and exp are JWT NumericDate values in seconds; a number outside the int range
        /// makes deserialization throw.
        /// </summary>
        [JsonPropertyName("iat")]
        public int iat { get; set; }
        [JsonPropertyName("nbf")]
        public int nbf { get; set; }
        [JsonPropertyName("exp")]
        public int exp { get; set; }
        [JsonPropertyName("acr")]
        public string acr { get; set; }
        [JsonPropertyName("aio")]
        public string aio { get; set; }
        [JsonPropertyName("amr")]
        public string[] amr { get; set; }
        [JsonPropertyName("appid")]
        public string appid { get; set; }
        [JsonPropertyName("appidacr")]
        public string appidacr { get; set; }
        [JsonPropertyName("family_name")]
        public string family_name { get; set; }
        [JsonPropertyName("given_name")]
        public string given_name { get; set; }
        [JsonPropertyName("ipaddr")]
        public string ipaddr { get; set; }
        /// <summary>
        /// Checked first for the display name; claims absent from the payload stay null or zero.
        /// </summary>
        [JsonPropertyName("name")]
        public string name { get; set; }

    }

}
