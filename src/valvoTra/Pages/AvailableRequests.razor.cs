/*
 * Finds the endpoints the user may request and splits them into auto-approved and manually
 * approved lists. First it gets the Azure scopes the user owns through ARM, fetching an ARM token
 * if none is held. Then it posts those scopes to the backend. LoadingRequests stays true for the
 * whole call. Exceptions are reported to Application Insights and shown in a snackbar.
 */
using System.Text.Json;
using BlazorApplicationInsights;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SSHManWeb.Shared.Models;
using SSHManWeb.Shared.Settings;
using valvoTra.Managers;
using valvoTra.Services;

namespace valvoTra.Pages
{
    public class AvailableRequestsBase : ComponentBase
    {
        [Inject]
        protected AADAuthenticationManager _authManager { get; set; }
        [Inject]
        HTTPClientService _httpService { get; set; }
        [Inject]
        ARMService _armService { get; set; }
        [Inject]
        NavigationManager _navigationManager { get; set; }
        [Inject]
        ISnackbar _snackbar { get; set; }
        [Inject]
        private IApplicationInsights _appInsights { get; set; }
        protected List<AvailableEndpointModel> _autoApprvedRequests;
        protected List<AvailableEndpointModel> _manuallyApprvedRequests;
        protected bool LoadingRequests;
        List<ScopeInfoModel> _scopesOwned;
        /// <summary>
        /// Once a token arrives the page re-renders and reloads. The completed flag is not read.
        /// </summary>
        protected async Task GotTokenAsync(bool completed)
        {
            StateHasChanged();
            await GetAvailableEndpointsAsync();
        }

        protected async override Task OnInitializedAsync()
        {
            if (_authManager.AppToken != null)
            {
                await GetAvailableEndpointsAsync();
            }
        }

        protected async Task GetAvailableEndpointsAsync()
        {
            // LoadingRequests is reset after the try/catch, so it clears on success, on a failed
            // response and on an exception.
            LoadingRequests = true;

            try
            {
                // Scopes are cached between calls. A null or empty cache triggers a new ARM lookup
                // on every load.
                if (_scopesOwned == null || _scopesOwned.Count() == 0)
                {
                    await GetAzureScopesAsync();
                }
                // The body is a JSON array of the Scope strings. If the ARM lookup failed,
                // _scopesOwned is still null and "[]" is posted.
                var result = await _httpService.PostToBackend("https://portal.example/api/CertRequest/GetUserAvailableEndpoints", JsonSerializer.Serialize((_scopesOwned ?? new List<ScopeInfoModel>()).Select(i => i.Scope)), await _authManager.GetAppTokenAsync());
                if (result.Success)
                {
                    // A null body would throw in the Where calls below and fall into the catch.
                    var avaliableEndpoints = JsonSerializer.Deserialize<List<AvailableEndpointModel>>(result.Message);
                    _autoApprvedRequests = avaliableEndpoints.Where(i => i.AutoApproved == true).ToList();
                    _manuallyApprvedRequests = avaliableEndpoints.Where(i => i.AutoApproved == false).ToList();
                }
                else
                {
                    _snackbar.Add("Error contacting Server please try again", Severity.Error);
                }
            }
            catch (Exception ex)
            {
                // The exception is mapped to Application Insights' Error shape under a fixed name,
                // keeping its message and stack trace.
                Error err = new Error
                {
                    //this is exception name for azure
                    Name = "Error getting Recent Requests",
                    Message = ex.Message,
                                                                                              //a blank message creates request error on azure
                    Stack = ex.StackTrace
                };
                await _appInsights.TrackException(err, null, null, null);
                _snackbar.Add("Error contacting Server please try again", Severity.Error);
            }
            LoadingRequests = false;
        }

        /// <summary>
        /// A token is requested only when none is held, then checked again. If it is still missing,
        /// _scopesOwned is left unchanged and the user is warned. Otherwise the scopes are looked
        /// up using the UniqueId from the app token.
        /// </summary>
        async Task GetAzureScopesAsync()
        {
            //check if we have ARM token
            if (_authManager.ARMToken == null)
            {
                await _authManager.GetARMTokenAsync();
            }
            if (_authManager.ARMToken == null)
            {
                _snackbar.Add("Error connecting with Azure, only hybrid endpoints will be shown", Severity.Error);
            }
            else
            {
                _scopesOwned = await _armService.GetScopesUserOwnsAsync(_authManager.AppToken.UniqueId, _authManager.ARMToken.AccessToken);
            }
        }

        /// <summary>
        /// Both lists are emptied rather than nulled on logout.
        /// </summary>
        protected void LogoutSuccess(bool completed)
        {
            _autoApprvedRequests = new List<AvailableEndpointModel>();
            _manuallyApprvedRequests = new List<AvailableEndpointModel>();
            StateHasChanged();
        }
    }
}
