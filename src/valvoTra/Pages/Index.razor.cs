/*
 * Holds the state and loading logic behind the index page. It fetches recent requests from the
 * portal API with the app token, splits them into auto-approved and manually approved endpoint
 * lists with duplicates removed, and clears those lists on logout. A fetch runs at initialization
 * only when a token already exists, and again through GotTokenAsync once a token is obtained.
 * LoadingRequests is true while a fetch is in progress.
 */
using valvoTra.Components;
using valvoTra.Managers;
using valvoTra.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BlazorApplicationInsights;
using MudBlazor;
using SSHManWeb.Shared.Models;

namespace valvoTra.Pages
{
    public class IndexBase : ComponentBase
    {
        [Inject]
        protected AADAuthenticationManager _authManager { get; set; }
        [Inject]
        HTTPClientService _httpService { get; set; }
        [Inject]
        NavigationManager _navigationManager { get; set; }
        [Inject]
        ISnackbar _snackbar { get; set; }
        [Inject]
        IApplicationInsights _appInsights { get; set; }

        protected List<AvailableEndpointModel> _autoApprvedRequests;
        protected List<AvailableEndpointModel> _manuallyApprvedRequests;
        protected AvailableEndpointModel requestedEndpoint;
        protected List<DBAccessRequestModel> _ogRequests;
        protected string _autoApprovalSearch;
        protected string _manualApprovalSearch;
        protected bool LoadingRequests = false;

        /// <summary>
        /// StateHasChanged is called first so the page re-renders for the new token before the
        /// fetch starts awaiting.
        /// </summary>
        protected async Task GotTokenAsync(bool completed)
        {
            StateHasChanged();
            await GetRecentRequestsAsync();
        }

        protected override async Task OnInitializedAsync()
        {
            if (_authManager.AppToken != null)
            {
                await GetRecentRequestsAsync();
            }
        }

        protected async Task GetRecentRequestsAsync()
        {
            LoadingRequests = true;

            try
            {
                // The token is requested just before each call, and the response reports success
                // through Success, with its body in Message.
                var getRecentRequests = await _httpService.CallGetApiAsync("https://portal.certportal.example/api/CertRequest/GetRecentRequests", await _authManager.GetAppTokenAsync());
                if (getRecentRequests.Success == true)
                {
                    _autoApprvedRequests = new List<AvailableEndpointModel>();
                    _manuallyApprvedRequests = new List<AvailableEndpointModel>();
                    // Both lists are reset before deserializing. If deserialization throws, the
                    // catch block leaves them empty rather than holding the previous results.
                    _ogRequests = System.Text.Json.JsonSerializer.Deserialize<List<DBAccessRequestModel>>(getRecentRequests.Message);
                    // With no requests, the page redirects. LoadingRequests is cleared here
                    // because the return skips the final reset.
                    if (_ogRequests == null || !_ogRequests.Any())
                    {
                        _navigationManager.NavigateTo("availableRequests");
                        LoadingRequests = false;
                        return;
                    }

                    foreach (var result in _ogRequests)
                    {
                        var newResult = new AvailableEndpointModel(result);
                        if (newResult.AutoApproved)
                        {
                            _autoApprvedRequests.Add(newResult);
                        }
                        else
                        {
                            _manuallyApprvedRequests.Add(newResult);
                        }
                    }

                    // Keeps the first entry for each Endpoint and LinuxPrincipal pair. For
                    // example, three entries sharing one endpoint, where two share a principal,
                    // reduce to two entries.
                    _autoApprvedRequests = _autoApprvedRequests.GroupBy(endpoint => new {endpoint.Endpoint, endpoint.LinuxPrincipal})
                        .Select(grp => grp.First()).ToList();
                    _manuallyApprvedRequests = _manuallyApprvedRequests.GroupBy(endpoint => new { endpoint.Endpoint, endpoint.LinuxPrincipal })
                        .Select(grp => grp.First()).ToList();
                }
                else
                {
                    // On a non-success response, the lists are not reset and keep whatever they
                    // held before.
                    _snackbar.Add("Error contacting Server please try again", Severity.Error);
                }
            }
            catch (Exception ex)
            {
                var errMessage = new Error
                {
                    Name = "Error getting Recent Requests",
                    Message = ex.Message,
                    Stack = ex.StackTrace
                };

                // The exception is reported to Application Insights before the user sees the error
                // message.
                await _appInsights.TrackException(errMessage);
                _snackbar.Add("Error contacting Server please try again", Severity.Error);
            }
            // This line is reached after success, a failed response or a caught exception, but not
            // after the redirect above.
            LoadingRequests = false;
        }


        /// <summary>
        /// Resets both lists to empty rather than null. _ogRequests is left as it was.
        /// </summary>
        protected void LogoutSuccess(bool completed)
        {
            _autoApprvedRequests = new List<AvailableEndpointModel>();
            _manuallyApprvedRequests = new List<AvailableEndpointModel>();
            StateHasChanged();
        }
    }
}
