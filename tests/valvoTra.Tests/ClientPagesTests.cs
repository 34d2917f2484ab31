using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SSHManWeb.Shared.Models;
using valvoTra.Components;
using valvoTra.Managers;
using valvoTra.Pages;
using velvevexShared.Models;
using velvevexShared.Services;
using WebViewHost;
using Xunit;

namespace valvoTra.Tests;

/// <summary>
/// The pages and components as the host joins them, against stubs/Portal.
/// </summary>
public class ClientPagesTests
{
    private const string AdaId = "0f4d2b8e-1c3a-4e5f-8a7b-6c5d4e3f2a1b";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    private static BunitContext Context(Uri portal = null)
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddValvoTra(portal ?? TestPortal.Api);
        return context;
    }

    private static IRenderedComponent<ContainerFragment> Render<T>(BunitContext context) where T : IComponent => context.Render(builder =>
    {
        builder.OpenComponent<MudPopoverProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<T>(1);
        builder.CloseComponent();
    });

    private static IEnumerable<string> Snackbars(BunitContext context) => context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message);

    private static List<IElement> Rows(IRenderedComponent<ContainerFragment> cut, string text) => cut.FindAll("tr").Where(r => r.TextContent.Contains(text)).ToList();

    private static void Click(IRenderedComponent<ContainerFragment> cut, string rowText, string button) =>
        Rows(cut, rowText).Single().QuerySelectorAll("button").Single(b => b.TextContent.Trim() == button).Click();

    private static DBAccessRequestModel Request(string endpoint, string principal, string approver, double? hours) => new()
    {
        RequestorOId = AdaId, LinuxPrincipal = principal, EndpointsRequested = endpoint, EndpointsGrantedAccess = endpoint,
        Approver = approver, Approved = approver == null ? null : true, ExpiryTime = hours == null ? null : DateTime.UtcNow.AddHours(hours.Value),
        PolicyName = "Lab", PolicyType = "HybridPolicy", ParentPolicyID = "p", GrandparentPolicyID = "g", HoursRequested = 2
    };

    private static string LogLines(string log, string text) => File.Exists(log) ? string.Join("\n", File.ReadAllLines(log).Where(l => l.Contains(text))) : "";

    [Fact]
    public async Task RecentRequestsAreSplitAndDeduplicatedOrRedirectOrRetry()
    {
        await TestPortal.ResetAsync();
        await using var empty = Context();
        Render<Pages.Index>(empty);
        var navigation = empty.Services.GetRequiredService<NavigationManager>();
        Assert.True(SpinWait.SpinUntil(() => navigation.Uri.EndsWith("availableRequests"), Wait));

        TestPortal.State.Requests.AddRange(new[] { Request("127.0.0.2", "deploy", "AutoApproved", 2), Request("127.0.0.2", "deploy", "AutoApproved", 1), Request("127.0.0.3", "dba", null, null) });
        await using var context = Context();
        var cut = Render<Pages.Index>(context);
        cut.WaitForAssertion(() => Assert.Contains("Manually Approved", cut.Markup), Wait);
        Assert.Single(Rows(cut, "127.0.0.2"));
        Assert.Single(Rows(cut, "127.0.0.3"));
        Assert.Contains("Ada Lovelace", cut.Markup);

        await using var failing = Context(new Uri("http://127.0.0.1:1"));
        var failed = Render<Pages.Index>(failing);
        failed.WaitForAssertion(() => Assert.Contains("Retry", failed.Markup), Wait);
        Assert.Contains("Error contacting Server please try again", Snackbars(failing));
    }

    [Fact]
    public async Task AvailableEndpointsHaveTabsAndHybridOnlyWithoutArmToken()
    {
        await TestPortal.ResetAsync();
        await using var context = Context();
        var cut = Render<AvailableRequests>(context);
        cut.WaitForAssertion(() => Assert.Contains("127.0.0.4", cut.Markup), Wait);
        Assert.Equal(3, new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4" }.Count(e => Rows(cut, e).Count == 1));
        cut.FindAll(".mud-tab").Single(t => t.TextContent.Contains("Azure")).Click();
        cut.WaitForAssertion(() => Assert.Empty(Rows(cut, "127.0.0.2")));
        Assert.Single(Rows(cut, "127.0.0.4"));

        await TestPortal.ResetAsync(TestPortal.Grace);
        await using var grace = Context();
        var hybrid = Render<AvailableRequests>(grace);
        hybrid.WaitForAssertion(() => Assert.Contains("127.0.0.2", hybrid.Markup), Wait);
        Assert.DoesNotContain("127.0.0.4", hybrid.Markup);
        Assert.Contains("Error connecting with Azure, only hybrid endpoints will be shown", Snackbars(grace));
    }

    [Fact]
    public async Task ActiveRequestsShowOneRowPerGrantedEndpointAndPending()
    {
        await TestPortal.ResetAsync();
        var granted = Request("127.0.0.2", "deploy", "AutoApproved", 26);
        granted.EndpointsGrantedAccess = "127.0.0.2,127.0.0.5";
        var expiring = Request("127.0.0.6", "ops", "AutoApproved", 3 / 3600.0);
        TestPortal.State.Requests.AddRange(new[] { granted, Request("127.0.0.3", "dba", null, null), expiring });
        await using var context = Context();
        var cut = Render<ActiveRequests>(context);
        cut.WaitForAssertion(() => Assert.Contains("Pending Approval", cut.Markup), Wait);

        Assert.All(new[] { "127.0.0.2", "127.0.0.5" }, e => Assert.Matches("(26:00|25:59).*Connect", Rows(cut, e).Single().TextContent));
        Assert.Contains("Pending Approval", Rows(cut, "127.0.0.3").Single().TextContent);
        SpinWait.SpinUntil(() => DateTime.UtcNow > expiring.ExpiryTime);
        cut.Find("input.mud-input-slot").Change("ops");
        cut.WaitForAssertion(() => Assert.Contains("-00:00", Rows(cut, "127.0.0.6").Single().TextContent));

        await using var failing = Context(new Uri("http://127.0.0.1:1"));
        var failed = Render<ActiveRequests>(failing);
        failed.WaitForAssertion(() => Assert.Contains("Error contacting server please try again", failed.Markup), Wait);
        Assert.Contains("Retry", failed.Markup);
    }

    [Fact]
    public async Task ConnectSavesKeysCleansExpiredAndReusesTheCertificate()
    {
        await TestPortal.ResetAsync();
        var output = new RecordingOutput();
        string expiredKey = FileService.WriteToFile("expired", "KEY", output);
        string expiredGitHub = FileService.WriteToFile("github", "KEY", output);
        var settings = FileService.GetSettings();
        settings.ActiveRequests = new() { new AccessRequestInfoModel { LinuxPrincipal = "old", CertExpiry = DateTime.UtcNow.AddHours(-1), CertificateLocation = expiredKey } };
        settings.ActiveGHCerts = new() { new GHCertResponseSettingsModel { ExpirationDate = DateTime.UtcNow.AddHours(-1), Path = expiredGitHub } };
        FileService.WriteToFile(FileService.SettingsFileName, JsonSerializer.Serialize(settings), output, fileType: "velvevex");

        await using var context = Context();
        var cut = Render<AvailableRequests>(context);
        cut.WaitForAssertion(() => Assert.Contains("127.0.0.2", cut.Markup), Wait);
        Click(cut, "127.0.0.2", "Connect");
        Assert.True(SpinWait.SpinUntil(() => LogLines(TestEnvironment.TerminalLog, "deploy@127.0.0.2") != "", Wait));

        var saved = FileService.GetSettings().ActiveRequests.Single();
        string key = saved.CertificateLocation;
        Assert.Equal($"-e sh -c ssh -i {key} deploy@127.0.0.2", LogLines(TestEnvironment.TerminalLog, "deploy@127.0.0.2"));
        Assert.Equal(("deploy", "127.0.0.2"), (saved.LinuxPrincipal, saved.Endpoints.Single()));
        string certificate = TestEnvironment.Run("ssh-keygen", "-L", "-f", key + "-cert.pub").Item2;
        string fingerprint = TestEnvironment.Run("ssh-keygen", "-l", "-f", key + ".pub").Item2.Split(' ')[1];
        Assert.Contains(fingerprint, certificate);
        Assert.Contains("deploy", certificate.Substring(certificate.IndexOf("Principals:")));
        Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(key));
        Assert.False(File.Exists(expiredKey) || File.Exists(expiredGitHub));
        Assert.Empty(FileService.GetSettings().ActiveGHCerts);
        Assert.Equal($"-d {expiredGitHub}", LogLines(TestEnvironment.AgentLog, expiredGitHub));

        Click(cut, "127.0.0.2", "Connect");
        Assert.True(SpinWait.SpinUntil(() => LogLines(TestEnvironment.TerminalLog, "deploy@127.0.0.2").Split('\n').Length == 2, Wait));
        Assert.Single(TestPortal.State.Requests);
        File.Delete(TestEnvironment.TerminalLog);
        FileService.DeleteFile(Path.Combine(FileService.AppFolder, FileService.SettingsFileName));
    }

    [Fact]
    public async Task RequestAccessThenConnectThroughTheApprovedRequestOrDenied()
    {
        await TestPortal.ResetAsync();
        await using var context = Context();
        var available = Render<AvailableRequests>(context);
        available.WaitForAssertion(() => Assert.Contains("127.0.0.3", available.Markup), Wait);
        Click(available, "127.0.0.3", "Request Access");
        available.WaitForAssertion(() => Assert.Contains("The Request for endpoint dba@127.0.0.3 was submitted for approval.", Snackbars(context)), Wait);

        var denied = await context.Services.GetRequiredService<SSHManager>().ConnectToSSHEndpointAsync(new AvailableEndpointModel { Endpoint = "127.0.0.9", LinuxPrincipal = "root", PolicyType = "HybridPolicy" }, context.Services.GetRequiredService<ISnackbar>());
        Assert.True(denied.Success);
        Assert.Contains("Access to endpoint: root@127.0.0.9 was denied", Snackbars(context));

        var approval = new ApprovalResponseModel(TestPortal.State.Requests.Single().RequestId, true);
        (await new HttpClient().PostAsJsonAsync(new Uri(TestPortal.Api, "/api/Approver/Respond"), approval)).EnsureSuccessStatusCode();
        var active = Render<ActiveRequests>(context);
        active.WaitForAssertion(() => Assert.Contains("127.0.0.3", active.Markup), Wait);
        Click(active, "127.0.0.3", "Connect");
        Assert.True(SpinWait.SpinUntil(() => LogLines(TestEnvironment.TerminalLog, "dba@127.0.0.3") != "", Wait));
        Assert.Equal(2, TestPortal.State.Requests.Count);
        Assert.Contains("dba", TestEnvironment.Run("ssh-keygen", "-L", "-f", FileService.GetSettings().ActiveRequests.Last().CertificateLocation + "-cert.pub").Item2);
        File.Delete(TestEnvironment.TerminalLog);
    }

    [Fact]
    public async Task SearchFiltersRowsAndSelectAllFollowsItForTheBatch()
    {
        await TestPortal.ResetAsync();
        await using var context = Context();
        var cut = Render<AvailableRequests>(context);
        cut.WaitForAssertion(() => Assert.Contains("127.0.0.4", cut.Markup), Wait);
        IElement AutoTable() => cut.FindAll(".mud-table").First();

        AutoTable().QuerySelector("input.mud-input-slot").Change("AZURE");
        cut.WaitForAssertion(() => Assert.Empty(Rows(cut, "127.0.0.2")));
        AutoTable().QuerySelector("thead input[type=checkbox]").Change(true);
        AutoTable().QuerySelector("input.mud-input-slot").Change("");
        cut.WaitForAssertion(() => Assert.Single(Rows(cut, "127.0.0.2")));
        Assert.DoesNotContain("Connect To Selected Endpoints", cut.Markup);

        Rows(cut, "127.0.0.2").Single().QuerySelector("input[type=checkbox]").Change(true);
        cut.WaitForAssertion(() => Assert.Contains("Connect To Selected Endpoints", cut.Markup));
        cut.FindAll("button").Single(b => b.TextContent.Contains("Connect To Selected Endpoints")).Click();
        Assert.True(SpinWait.SpinUntil(() => LogLines(TestEnvironment.TerminalLog, "@127.0.0.").Split('\n').Length == 2, Wait));
        Assert.Contains("azureuser@127.0.0.4", File.ReadAllText(TestEnvironment.TerminalLog));
        File.Delete(TestEnvironment.TerminalLog);
    }

    [Fact]
    public async Task AlertsShowBannerHealthAndUpdates()
    {
        await using var context = Context();
        var cut = context.Render<AlertsComponent>();
        cut.WaitForAssertion(() => Assert.Equal("Version 1.2.0 of the client is available.", cut.Find(".alert-warning").TextContent), Wait);
        Assert.Empty(cut.FindAll(".alert-danger"));

        var healthy = TestPortal.State.Data.BannerHealth;
        TestPortal.State.Data.BannerHealth = new APIResultModel(false, "Certificates are delayed");
        var unhealthy = context.Render<AlertsComponent>();
        unhealthy.WaitForAssertion(() => Assert.Equal("Certificates are delayed", unhealthy.Find(".alert-danger").TextContent), Wait);
        TestPortal.State.Data.BannerHealth = healthy;

        await using var failing = Context(new Uri("http://127.0.0.1:1"));
        var unreachable = failing.Render<AlertsComponent>();
        unreachable.WaitForAssertion(() => Assert.Equal("Error contacting the server", unreachable.Find(".alert-danger").TextContent), Wait);
    }

    [Fact]
    public async Task UsernameSwitchesAccountAndLogsOut()
    {
        await TestPortal.ResetAsync(TestPortal.Grace);
        await valvoTra.Services.AuthenticationService.GetTokenAsync("", LocalAppConstants.AppScopes);
        Environment.SetEnvironmentVariable("VALVOTRA_SIGNIN_USER", TestPortal.Ada);
        await valvoTra.Services.AuthenticationService.GetTokenAsync("", LocalAppConstants.AppScopes);
        await using var context = Context();
        var cut = Render<ActiveRequests>(context);
        cut.WaitForAssertion(() => Assert.Contains("Switch to", cut.Markup), Wait);
        string other = cut.FindAll("button").Single(b => b.TextContent.StartsWith("Switch to")).TextContent;

        cut.FindAll("button").Single(b => b.TextContent.StartsWith("Switch to")).Click();
        cut.WaitForAssertion(() => Assert.DoesNotContain(other, cut.Markup), Wait);
        cut.FindAll("button").Single(b => b.TextContent == "Log out").Click();
        cut.WaitForAssertion(() => Assert.Contains(Snackbars(context), m => m.StartsWith("Successfully")), Wait);
        // The switched-to account is logged out; the sign-in that follows picks the one still cached.
        Assert.NotEqual(other.Replace("Switch to ", ""), (await valvoTra.Services.AuthenticationService.GetExistingAccountsAsync()).Single().Username);
    }
}
