// Stand-in for the portal server, Azure Resource Manager and the Microsoft identity platform
// sign-in: one app, plain HTTP on 127.0.0.1 for the API and ARM, HTTPS for the sign-in.
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Portal;

public static class PortalServer
{
    /// <summary>
    /// Settings: Portal:ApiPort (5080), Portal:SignInPort (5443), Portal:StateDir (the git-ignored
    /// folder .local beside the project, holding the CA key, TLS certificate and trust bundle),
    /// Portal:Data (data.json).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        IConfiguration config = builder.Configuration;
        string stateDir = config["Portal:StateDir"] ?? Path.Combine(builder.Environment.ContentRootPath, ".local");
        X509Certificate2 tls = MakeLocalCertificates(stateDir);
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, int.Parse(config["Portal:ApiPort"] ?? "5080"));
            kestrel.Listen(IPAddress.Loopback, int.Parse(config["Portal:SignInPort"] ?? "5443"), listen => listen.UseHttps(tls));
        });
        builder.Services.AddSingleton(new PortalState(config["Portal:Data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(stateDir, "ca")));

        WebApplication app = builder.Build();
        SignIn.Map(app);
        PortalApi.Map(app);
        AzureResourceManager.Map(app);
        return app;
    }

    /// <summary>
    /// On first start: an SSH CA key (ca, ca.pub), a TLS certificate for localhost (tls.pfx,
    /// tls.pem) and bundle.pem, the system CAs plus that certificate, for SSL_CERT_FILE.
    /// </summary>
    private static X509Certificate2 MakeLocalCertificates(string stateDir)
    {
        Directory.CreateDirectory(stateDir);
        string ca = Path.Combine(stateDir, "ca");
        if (!File.Exists(ca))
        {
            Process.Start("ssh-keygen", new[] { "-q", "-t", "ed25519", "-N", "", "-C", "valvoTra stand-in CA", "-f", ca }).WaitForExit();
        }
        string pfx = Path.Combine(stateDir, "tls.pfx");
        if (!File.Exists(pfx))
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            File.WriteAllText(Path.Combine(stateDir, "tls.pem"), made.ExportCertificatePem());
            File.WriteAllBytes(pfx, made.Export(X509ContentType.Pfx));
            string system = "/etc/ssl/certs/ca-certificates.crt";
            File.WriteAllText(Path.Combine(stateDir, "bundle.pem"), (File.Exists(system) ? File.ReadAllText(system) : "") + made.ExportCertificatePem());
        }
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }
}
