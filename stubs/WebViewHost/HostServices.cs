// Stand-in for MAUI's BlazorWebView host: the services of MauiProgram.CreateMauiApp (the Windows
// tray aside), with an HttpClient that sends the client's calls for the portal and Azure Resource
// Manager to stubs/Portal.
using BlazorApplicationInsights;
using MudBlazor.Services;
using valvoTra.Managers;
using valvoTra.Services;

namespace WebViewHost;

public static class HostServices
{
    public static IServiceCollection AddValvoTra(this IServiceCollection services, Uri portal)
    {
        services.AddSingleton<AADAuthenticationManager>();
        services.AddSingleton(new HttpClient(new StandInRouting(portal)));
        services.AddSingleton<HTTPClientService>();
        services.AddSingleton<SSHManager>();
        services.AddSingleton<ARMService>();
        services.AddMudServices();
        services.AddBlazorApplicationInsights();
        return services;
    }

    /// <summary>
    /// Sends requests for portal.example, portal.certportal.example and management.azure.com to
    /// the stand-in portal's address.
    /// </summary>
    private class StandInRouting : DelegatingHandler
    {
        private static readonly string[] _standInHosts = { "portal.example", "portal.certportal.example", "management.azure.com" };
        private readonly Uri _portal;

        public StandInRouting(Uri portal) : base(new HttpClientHandler())
        {
            _portal = portal;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_standInHosts.Contains(request.RequestUri.Host))
            {
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = _portal.Scheme, Host = _portal.Host, Port = _portal.Port }.Uri;
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
