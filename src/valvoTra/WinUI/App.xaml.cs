namespace valvoTra.WinUI;

using Microsoft.UI.Xaml;
using valvoTra.Platforms.Windows;


/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{
    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        this.InitializeComponent();
    }
    protected override MauiApp CreateMauiApp()
    {
        
        // All services and pages are set up in MauiProgram; WinUI only receives the result.
        return MauiProgram.CreateMauiApp();
    }
    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        base.OnLaunched(args);

        // Called after base.OnLaunched so MAUI's application model gets the launch arguments once
        // the app has started.
        Microsoft.Maui.ApplicationModel.Platform.OnLaunched(args);
        
    }
}
