/*
 * Starts sign-in when the component initializes and tells the parent through LoginComplete(true)
 * once an app token is present.
 */
using valvoTra.Managers;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace valvoTra.Components;

public class LoginComponentBase : ComponentBase
{
    [Parameter] public EventCallback<bool> LoginComplete { get; set; }
    [Inject] protected AADAuthenticationManager _authManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    protected override async Task OnInitializedAsync()
    {
        await DoLogin();
	}

	protected async Task DoLogin()
	{

		try
		{
			await _authManager.StartAuthenticationAsync();
		}
		catch (Exception)
		{
            _snackbar.Add("An authentication error occurred, please try again.", Severity.Error);
		}

        // The token is checked after the try block, so login still completes if a token exists
        // even when this attempt threw.
        if(_authManager.AppToken != null)
        {
			await LoginComplete.InvokeAsync(true);
		}
    }
}
