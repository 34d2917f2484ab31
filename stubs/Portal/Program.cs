// Stand-in for the portal server, Azure Resource Manager and the Microsoft identity platform
// sign-in, which can't be had on this machine. "--init" makes the local certificates and exits.
using Portal;

WebApplication app = PortalServer.Create(args);
if (!args.Contains("--init"))
{
    app.Run();
}
