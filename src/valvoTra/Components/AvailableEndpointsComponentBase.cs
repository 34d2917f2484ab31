/*
 * Base class for a component that lists endpoints in two lists, auto-approved and manually
 * approved. Each list has its own search text, select-all handler, batch request method and
 * loading flag. The filter functions decide which rows count as visible, and both select-all and
 * the batch requests reuse them, so only rows matching the current search are changed or
 * requested. Every request goes through SSHManager.ConnectToSSHEndpointAsync. Only failures
 * returned in its APIResultModel are turned into error snackbars here, since the manager shows its
 * other messages itself.
 */
using Microsoft.AspNetCore.Components;
using SSHManWeb.Shared.Models;
using BlazorApplicationInsights;
using valvoTra.Services;
using MudBlazor;
using System.Linq;
using valvoTra.Managers;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace valvoTra.Components;

public class AvailableEndpointsComponentBase : ComponentBase
{
    [Parameter] public List<AvailableEndpointModel> _autoApprvedRequests { get; set; }
    [Parameter] public List<AvailableEndpointModel> _manuallyApprvedRequests { get; set; }
    [Inject] protected AADAuthenticationManager _authManager { get; set; }
    [Inject] private HTTPClientService _httpService { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private SSHManager _sshManager { get; set; }
    [Inject] private IApplicationInsights _appInsights { get; set; }
    [Parameter] public List<DBAccessRequestModel> _ogRequests { get; set; }

    /// <summary>
    /// Holds the endpoint whose single request is in flight in RequestCertAsync, and is null at
    /// other times.
    /// </summary>
    protected AvailableEndpointModel requestedEndpoint;
    protected string _autoApprovalSearch;
    protected string _manualApprovalSearch;

    protected bool LoadingRequests = false;
    protected bool LoadingAutoBatch;
    protected bool LoadingManualBatch;
    protected bool _autoSelected = false;

    /// <summary>
    /// A blank search matches every row. Otherwise a row matches when the search text appears,
    /// ignoring case, in LinuxPrincipal, Endpoint, PolicyName or PolicyType. For example, the
    /// search "prod" matches an Endpoint of "db-PROD-01".
    /// </summary>
    protected bool AutoApprovalFilterFunc(AvailableEndpointModel element)
    {
        if (string.IsNullOrWhiteSpace(_autoApprovalSearch))
            return true;
        if (element.LinuxPrincipal.Contains(_autoApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.Endpoint.Contains(_autoApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.PolicyName.Contains(_autoApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.PolicyType.Contains(_autoApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        return false;
    }

    /// <summary>
    /// Uses the same matching rules as AutoApprovalFilterFunc, driven by _manualApprovalSearch for
    /// the manually approved list.
    /// </summary>
    protected bool ManualApprovalFilterFunc(AvailableEndpointModel element)
    {
        if (string.IsNullOrWhiteSpace(_manualApprovalSearch))
            return true;
        if (element.LinuxPrincipal.Contains(_manualApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.Endpoint.Contains(_manualApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.PolicyName.Contains(_manualApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        if (element.PolicyType.Contains(_manualApprovalSearch, StringComparison.OrdinalIgnoreCase))
            return true;
        return false;
    }

    /// <summary>
    /// Only errors returned in the result surface here. Denial, pending-approval and connecting
    /// messages are written to the snackbar inside the manager.
    /// </summary>
    protected async Task RequestCertAsync(AvailableEndpointModel accessToRequest)
    {
        requestedEndpoint = accessToRequest;

        APIResultModel result = await _sshManager.ConnectToSSHEndpointAsync(accessToRequest, _snackbar);

        if (!result.Success)
        {
            _snackbar.Add(result.Message, Severity.Error);

        }

        requestedEndpoint = null;
    }

    protected async Task RequestAutoSelectedCertsAsync()
    {
        // StateHasChanged runs before any await so the loading state renders while the requests
        // are pending.
        LoadingAutoBatch = true;
        StateHasChanged();
        List<Task<APIResultModel>> sendRequests = new List<Task<APIResultModel>>();
        // A row is sent only if it is both ticked and visible under the current search, so a
        // ticked row hidden by the filter is skipped. All requests start before any is awaited, so
        // they run concurrently.
        foreach (AvailableEndpointModel endpoint in _autoApprvedRequests.Where(i => i.Selected && AutoApprovalFilterFunc(i)))
        {
            sendRequests.Add(_sshManager.ConnectToSSHEndpointAsync(endpoint, _snackbar));
        }

        // WhenAll waits for every request. ConnectToSSHEndpointAsync turns exceptions in its body
        // into a failed result, so each failure produces one error snackbar.
        APIResultModel[] results = await Task.WhenAll(sendRequests);
        foreach (APIResultModel result in results)
        {
            if (!result.Success)
            {
                _snackbar.Add(result.Message, Severity.Error);

            }
        }

        LoadingAutoBatch = false;
        StateHasChanged();
    }

    /// <summary>
    /// Does the same as RequestAutoSelectedCertsAsync for the manually approved list, using its own
    /// filter and loading flag.
    /// </summary>
    protected async Task RequestManualSelectedCertsAsync()
    {
        LoadingManualBatch = true;
        StateHasChanged();
        List<Task<APIResultModel>> sendRequests = new List<Task<APIResultModel>>();
        foreach (AvailableEndpointModel endpoint in _manuallyApprvedRequests.Where(i => i.Selected && ManualApprovalFilterFunc(i)))
        {
            sendRequests.Add(_sshManager.ConnectToSSHEndpointAsync(endpoint, _snackbar));
        }

        APIResultModel[] results = await Task.WhenAll(sendRequests);
        foreach (APIResultModel result in results)
        {
            if (!result.Success)
            {
                _snackbar.Add(result.Message, Severity.Error);

            }
        }
        LoadingManualBatch = false;
        StateHasChanged();
    }

    /// <summary>
    /// Sets Selected only on rows visible under the current search, so toggling select-all while
    /// searching leaves hidden rows unchanged.
    /// </summary>
    protected void AutoSelectAllSelected(bool newValue)
    {
        foreach (AvailableEndpointModel request in _autoApprvedRequests)
        {
            if (AutoApprovalFilterFunc(request))
            {
                request.Selected = newValue;
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// Does the same as AutoSelectAllSelected for the manually approved list and its search text.
    /// </summary>
    protected void ManualSelectAllSelected(bool newValue)
    {
        foreach (AvailableEndpointModel request in _manuallyApprvedRequests)
        {
            if(ManualApprovalFilterFunc(request))
            {
                request.Selected = newValue;
            }
        }

        StateHasChanged();
    }

}
