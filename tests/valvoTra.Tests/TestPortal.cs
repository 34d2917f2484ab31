/*
 * Starts the stub portal server once, lazily, on two free loopback ports: one for the API and one
 * for sign-in. It exposes the API base address and the server's PortalState to the tests. Start
 * also points VALVOTRA_AUTHORITY at the sign-in port, so that variable is set only once Api or
 * State is first read. ResetAsync clears the stored requests, sets VALVOTRA_SIGNIN_USER for the
 * next sign-in and logs out every cached account.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.DependencyInjection;
using Portal;
using valvoTra.Services;
using velvevexShared.Models;

namespace valvoTra.Tests;

/// <summary>
/// stubs/Portal started once on free loopback ports, with the client's authority pointed at it.
/// </summary>
public static class TestPortal
{
    /// <summary>
    /// Lazy runs Start once, however many tests read Api or State.
    /// </summary>
    private static readonly Lazy<(Uri, PortalState)> _started = new(Start);

    public static Uri Api => _started.Value.Item1;
    public static PortalState State => _started.Value.Item2;

    /// <summary>
    /// CallerFilePath is filled at compile time with this source file's path, and two levels up
    /// from its folder is the repository root.
    /// </summary>
    public static string Repository([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    /// <summary>
    /// Binding port 0 lets the OS pick an unused port. The listener is stopped so the server can
    /// bind that port itself.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static (Uri, PortalState) Start()
    {
        int api = FreePort(), signIn = FreePort();
        var app = PortalServer.Create(new[]
        {
            $"--Portal:ApiPort={api}", $"--Portal:SignInPort={signIn}",
            $"--Portal:StateDir={Path.Combine(Repository(), "stubs", "Portal", ".local")}",
            $"--Portal:Data={Path.Combine(Repository(), "stubs", "Portal", "data.json")}",
            "--Logging:LogLevel:Default=Warning"
        });
        app.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("VALVOTRA_AUTHORITY", $"https://localhost:{signIn}/organizations");
        return (new Uri($"http://127.0.0.1:{api}"), app.Services.GetRequiredService<PortalState>());
    }

    public const string Ada = "ada@contoso.example";
    public const string Grace = "grace@contoso.example";

    /// <summary>
    /// Removes every cached account and the portal's requests; the next interactive sign-in is
    /// as the given user.
    /// </summary>
    public static async Task ResetAsync(string signInAs = Ada)
    {
        State.Requests.Clear();
        Environment.SetEnvironmentVariable("VALVOTRA_SIGNIN_USER", signInAs);
        foreach (var account in await AuthenticationService.GetExistingAccountsAsync())
        {
            await AuthenticationService.Logout(account.Username);
        }
    }
}
