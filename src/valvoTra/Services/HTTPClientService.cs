/*
 * Wraps an injected HttpClient so that GET calls and JSON POST calls share one send path, which
 * attaches the bearer token and turns either the response or a connection failure into an
 * APIResultModel instead of throwing.
 */
using System.Net.Http.Headers;
using System.Text;
using SSHManWeb.Shared.Models;

namespace valvoTra.Services
{
    /// <summary>
    /// Calls the portal's web API. A success status gives Success true and the response body as
    /// Message; any other status, or no connection, gives Success false and a message for the
    /// person.
    /// </summary>
    public class HTTPClientService
    {
        private readonly HttpClient _httpClient;

        public HTTPClientService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<APIResultModel> CallGetApiAsync(string url, string token)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, url), token);
        }

        public Task<APIResultModel> PostToBackend(string url, string jsonBody, string token)
        {
            // The body goes out as given, UTF-8 encoded with content type application/json, so the
            // caller must pass JSON that is already serialized.
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(jsonBody, Encoding.UTF8, "application/json") }, token);
        }

        private async Task<APIResultModel> SendAsync(HttpRequestMessage request, string token)
        {
            // A null, empty or whitespace token sends the request with no Authorization header.
            if (!string.IsNullOrWhiteSpace(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            try
            {
                using HttpResponseMessage response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    return new APIResultModel(true, await response.Content.ReadAsStringAsync());
                }
                // The body of a failed response is not read; a 404 gives "The server answered 404
                // Not Found, please try again".
                return new APIResultModel(false, $"The server answered {(int)response.StatusCode} {response.ReasonPhrase}, please try again");
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is caught; a timeout's TaskCanceledException or any
                // other exception reaches the caller.
                return new APIResultModel(false, "Error contacting Server please try again");
            }
        }
    }
}
