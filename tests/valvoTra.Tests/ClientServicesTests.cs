/*
 * These tests resolve the authentication, ARM and HTTP services from a provider built by
 * AddValvoTra, against a test portal whose state each sign-in test resets first. Sign-in identity
 * comes from the process-wide VALVOTRA_SIGNIN_USER variable, so the tests rely on running one at a
 * time.
 */
using Microsoft.Extensions.DependencyInjection;
using valvoTra.Managers;
using valvoTra.Services;
using velvevexShared.Models;
using WebViewHost;
using Xunit;

namespace valvoTra.Tests;

/// <summary>
/// Sign-in, accounts, ARM scopes and portal calls through the services as the host joins them,
/// against stubs/Portal.
/// </summary>
public class ClientServicesTests
{
    /// <summary>
    /// Each call builds a fresh provider, so managers never share state across calls; passing a
    /// portal replaces TestPortal.Api.
    /// </summary>
    private static ServiceProvider Services(Uri portal = null) => new ServiceCollection().AddValvoTra(portal ?? TestPortal.Api).BuildServiceProvider();

    [Fact]
    public async Task SignInGivesTokenAndNameOrNothingWhenRefused()
    {
        // With the variable not set in this test, the first sign-in is expected to yield a null
        // token, loading false and an empty name.
        await TestPortal.ResetAsync("nobody@contoso.example");
        var manager = Services().GetRequiredService<AADAuthenticationManager>();
        await manager.StartAuthenticationAsync();
        Assert.Equal((null, false, ""), (manager.AppToken, manager.LoginLoading, manager.UserName));

        Environment.SetEnvironmentVariable("VALVOTRA_SIGNIN_USER", TestPortal.Ada);
        await manager.StartAuthenticationAsync();
        Assert.Equal(("Ada Lovelace", TestPortal.Ada), (manager.UserName, manager.AppToken.Account.Username));
        Assert.NotEmpty(await manager.GetAppTokenAsync());
    }

    [Fact]
    public async Task SwitchesBetweenCachedAccountsAndLogsOut()
    {
        await TestPortal.ResetAsync(TestPortal.Grace);
        // The static service caches Grace before the manager exists, which is why two accounts
        // appear after switching.
        await AuthenticationService.GetTokenAsync("", LocalAppConstants.AppScopes);
        Environment.SetEnvironmentVariable("VALVOTRA_SIGNIN_USER", TestPortal.Ada);
        var manager = Services().GetRequiredService<AADAuthenticationManager>();
        await manager.StartAuthenticationAsync(TestPortal.Ada);
        Assert.Equal("Ada Lovelace", manager.UserName);

        await manager.StartAuthenticationAsync(TestPortal.Grace);
        Assert.Equal(("Grace Hopper", 2), (manager.UserName, manager.Accounts.Count()));

        Assert.Contains("Successfully", await manager.LogoutAsync());
        // Logout clears the manager's token, accounts and name, but the shared cache keeps Ada, so
        // only the current account is removed.
        Assert.Equal((null, null, ""), (manager.AppToken, manager.Accounts, manager.UserName));
        Assert.Equal(TestPortal.Ada, (await AuthenticationService.GetExistingAccountsAsync()).Single().Username);
    }

    [Fact]
    public async Task ScopesAreTheUsersOwnerAndContributorAssignments()
    {
        await TestPortal.ResetAsync();
        using var services = Services();
        var manager = services.GetRequiredService<AADAuthenticationManager>();
        await manager.GetARMTokenAsync();

        // The user's UniqueId and the ARM access token select the assignments; a subscription
        // scope and a resource-group scope are expected, in that order.
        var scopes = await services.GetRequiredService<ARMService>().GetScopesUserOwnsAsync(manager.AppToken.UniqueId, manager.ARMToken.AccessToken);

        Assert.Equal(new[] { "/subscriptions/4a5b6c7d-8e9f-4a0b-1c2d-3e4f5a6b7c8d", "/subscriptions/5b6c7d8e-9f0a-4b1c-2d3e-4f5a6b7c8d9e/resourceGroups/tools" }, scopes.Select(s => s.Scope));
    }

    [Fact]
    public async Task PortalCallsReportErrorStatusAndRefusedConnection()
    {
        // Port 1 on loopback refuses the connection, which yields the fixed error message rather
        // than an exception.
        var refused = await Services(new Uri("http://127.0.0.1:1")).GetRequiredService<HTTPClientService>().PostToBackend("https://portal.example/api/CertRequest/RequestAccess", "{}", "token");
        // An empty token makes the portal answer 401, which shows in Message.
        var unauthorized = await Services().GetRequiredService<HTTPClientService>().CallGetApiAsync("https://portal.example/api/CertRequest/GetRecentRequests", "");

        Assert.Equal((false, "Error contacting Server please try again"), (refused.Success, refused.Message));
        Assert.False(unauthorized.Success);
        Assert.Contains("401", unauthorized.Message);
    }
}
