/*
 * Loads the signed-in user's active access requests from the backend and turns them into grid rows
 * that can be searched and connected to. A granted request with an expiry time lists its endpoints
 * as one comma-separated string, so it is expanded into one row per endpoint before duplicates are
 * dropped. The list loads on first render when an app token already exists, or later through
 * GotTokenAsync. RequestCert marks the row in progress while the SSH manager connects.
 */
using System.Text.Json;
using BlazorApplicationInsights;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SSHManWeb.Shared.Models;
using valvoTra.Managers;
using valvoTra.Services;

namespace valvoTra.Pages
{
    public class ActiveRequestsBase : ComponentBase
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
        SSHManager _sshManager { get; set; }
        [Inject]
        private IApplicationInsights _appInsights { get; set; }
        protected List<DBAccessRequestModel> _activeRequests { get; set; }
        protected string _errorActiveReq;
        protected string _activeReqSearch;
        protected DBAccessRequestModel _requestingAccess;
        /// <summary>
        /// The completed flag is ignored; the page re-renders first and then reloads the list with
        /// the new token.
        /// </summary>
        protected async Task GotTokenAsync(bool completed)
        {
            StateHasChanged();
            await GetActiveRequestsAsync();
        }

        /// <summary>
        /// Without a token the list stays null here, so nothing loads until GotTokenAsync runs.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            if (_authManager.AppToken != null)
            {
                await GetActiveRequestsAsync();
            }
        }

        protected async Task GetActiveRequestsAsync()
        {

            // The error is cleared before every attempt so that a successful reload hides a
            // message left by an earlier failure.
            _errorActiveReq = string.Empty;
            try
            {
                var result = await _httpService.CallGetApiAsync("https://portal.example/api/CertRequest/GetActiveRequestsExtended", await _authManager.GetAppTokenAsync());
                if (result.Success)
                {
                    // The list is rebuilt only once the body is read, so a failed or unreadable
                    // reload keeps the previous rows.
                    var activeReqs = JsonSerializer.Deserialize<List<DBAccessRequestModel>>(result.Message) ?? throw new JsonException();
                    _activeRequests = new List<DBAccessRequestModel>();
                    //comma seperated endpoints has to get split
                    foreach (var access in activeReqs)
                    {
                        // Only requests with an expiry time are split. For example,
                        // EndpointsGrantedAccess "a,b" gives two copies with EndpointsRequested
                        // "a" and "b". Split does not trim, so "a, b" gives " b". Requests without
                        // an expiry keep their own EndpointsRequested.
                        if (access.ExpiryTime is not null)
                        {
                            var endpoints = access.EndpointsGrantedAccess.Split(',');
                            foreach (var ep in endpoints)
                            {
                                // Each endpoint gets its own copy so that setting
                                // EndpointsRequested does not change the other rows.
                                var singleEpAccess = new DBAccessRequestModel(access);
                                singleEpAccess.EndpointsRequested = ep;
                                _activeRequests.Add(singleEpAccess);
                            }
                        }
                        else
                        {
                            _activeRequests.Add(access);
                        }
                    }
                    // Rows with the same endpoint, principal and request id collapse to the first
                    // one, so "a,a" on one request leaves a single row.
                    _activeRequests = _activeRequests.GroupBy(request => new
                    {
                        request.EndpointsRequested,
                        request.LinuxPrincipal,
                        request.RequestId
                    })
                 .Select(grp => grp.First())
                 .Distinct()
                 .ToList();
                }
                else
                {
                    // A non-success response, a thrown call or a body that deserializes to null
                    // all show this same message.
                    _errorActiveReq = "Error contacting Server please try again";
                }
            }
            catch
            {
                _errorActiveReq = "Error contacting Server please try again";
            }
        }

        /// <summary>
        /// An empty or whitespace search matches every row. Otherwise a row passes when any of the
        /// four fields contains the text, ignoring case.
        /// </summary>
        protected bool ActiveReqFilterFunc(DBAccessRequestModel element)
        {
            if (string.IsNullOrWhiteSpace(_activeReqSearch))
                return true;
            if (element.LinuxPrincipal.Contains(_activeReqSearch, StringComparison.OrdinalIgnoreCase))
                return true;
            if (element.EndpointsRequested.Contains(_activeReqSearch, StringComparison.OrdinalIgnoreCase))
                return true;
            if (element.PolicyName.Contains(_activeReqSearch, StringComparison.OrdinalIgnoreCase))
                return true;
            if (element.PolicyType.Contains(_activeReqSearch, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        protected void LogoutSuccess(bool completed)
        {
            // Logout leaves an empty list rather than null.
            _activeRequests = new List<DBAccessRequestModel>();
            StateHasChanged();
        }

        /// <summary>
        /// _requestingAccess is set before the await and cleared after it, so the page can mark
        /// this row only while the connection is running. A failed result is shown as an error
        /// snackbar with the returned message.
        /// </summary>
        protected async Task RequestCert(DBAccessRequestModel accessToRequest)
        {
            _requestingAccess = accessToRequest;
            StateHasChanged();
            var result = await _sshManager.ConnectToActiveRequestAsync(accessToRequest, _snackbar, 22, "");
            if (!result.Success)
            {
                _snackbar.Add(result.Message, Severity.Error);
            }
            _requestingAccess = null;
            StateHasChanged();
        }
    }
}
