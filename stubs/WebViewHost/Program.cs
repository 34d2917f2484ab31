// Stand-in for MAUI's BlazorWebView on this machine: serves valvoTra's Main in a browser with the
// services of MauiProgram.CreateMauiApp. Setting Portal:Address is stubs/Portal's API address.
using Microsoft.Extensions.FileProviders;
using WebViewHost;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
// Serves the framework's and MudBlazor's files from the build output in every environment.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddValvoTra(new Uri(builder.Configuration["Portal:Address"] ?? "http://127.0.0.1:5080"));

WebApplication app = builder.Build();
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "valvoTra-wwwroot")) });
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode().AddAdditionalAssemblies(typeof(valvoTra.Main).Assembly);
app.Run();
