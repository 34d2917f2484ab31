/*
 * Shows up to two alert banners: a danger one when the banner health check cannot be reached or
 * reports failure, and a warning one whenever the update check returns non-blank text. Both HTTP
 * checks start together during initialization. Each fills its own field and calls StateHasChanged,
 * so each banner can appear as soon as its own check finishes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using valvoTra.Services;
using SSHManWeb.Shared.Models;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace valvoTra.Components;

public class AlertsComponent : ComponentBase
{
	[Inject] private HTTPClientService _httpService { get; set; }


	protected APIResultModel _healthResult;
	protected APIResultModel _updateResult;

	protected override async Task OnInitializedAsync()
	{
		await Task.WhenAll(new List<Task>() { CheckBannerHealthAsync(), CheckForUpdatesAsync() });		

	}

	protected async Task CheckBannerHealthAsync()
	{
		APIResultModel getBanner = await _httpService.CallGetApiAsync("https://portal.example/api/Health/CheckBannerHealth", string.Empty);

		if (getBanner.Success)
		{
			// A successful call carries a second APIResultModel as JSON in Message, and that inner
			// result's Success decides whether the danger banner shows.
			_healthResult = JsonSerializer.Deserialize<APIResultModel>(getBanner.Message);
		}
		else
		{
			_healthResult = new APIResultModel(false, "Error contacting the server");		
		}
		StateHasChanged();
	}

	protected async Task CheckForUpdatesAsync()
	{
		string currentInstalled = "0.0.0";
		_updateResult = await _httpService.CallGetApiAsync($"https://portal.example/api/VELVEVEXVersion/GetUpdates?version={currentInstalled}", string.Empty);
		StateHasChanged();
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (_healthResult != null && !_healthResult.Success)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "alert alert-danger");
			builder.AddAttribute(2, "role", "alert");
			builder.AddContent(3, _healthResult.Message);
			builder.CloseElement();
		}

		// Success is not checked for the update result, so the error text of a failed call also
		// shows as a warning.
		if (_updateResult != null && !string.IsNullOrWhiteSpace(_updateResult.Message))
		{
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "alert alert-warning");
			builder.AddAttribute(6, "role", "alert");
			builder.AddContent(7, _updateResult.Message);
			builder.CloseElement();
		}
	}
}
