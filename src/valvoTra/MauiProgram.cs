/*
 * Builds the app host by registering the app, a font, Windows window lifecycle hooks and the
 * service container. When a Windows window is created, its native handle is stored on a static
 * helper, the tray icon is set from the app folder, and the tray service is initialized. After
 * that, minimizing the window sends it to the tray. The app's own managers and services are
 * registered as singletons.
 */
using valvoTra.Managers;
using valvoTra.Services;
using valvoTra.Platforms.Windows;
using WindowExtensions = valvoTra.Platforms.Windows.WindowExtensions;
using MudBlazor.Services;
using valvoTra.Shared;
using BlazorApplicationInsights;
using Microsoft.Maui.LifecycleEvents;

namespace valvoTra
{
	public static class MauiProgram
	{
		public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                })
                .ConfigureLifecycleEvents(lifecycle =>
                {
                    lifecycle.AddWindows(windows =>
                    {
                        windows.OnWindowCreated((window) =>
                        {
                            // Opt out of default titlebar extension
                            window.ExtendsContentIntoTitleBar = false;
                            // The handle is stored first because the static helper calls that
                            // follow take no window argument.
                            WindowExtensions.Hwnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
                            WindowExtensions.SetIcon(Path.Combine(AppContext.BaseDirectory, "Platforms/Windows/trayicon.ico"));
                            // The service is resolved from the built container only when a window
                            // is created, so the singleton registered below already exists.
                            IPlatformApplication.Current.Services.GetRequiredService<ITrayService>().Initialize();
                            window.AppWindow.Changed += (appWindow, args) =>
                            {
                                // The handler runs on any window change, so visibility changes are
                                // skipped. It acts only when the overlapped presenter reports a
                                // minimized state.
                                if (!args.DidVisibilityChange && appWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter
                                    && presenter.State == Microsoft.UI.Windowing.OverlappedPresenterState.Minimized)
                                {
                                    WindowExtensions.MinimizeToTray();
                                }
                            };
                        });

                    });
                });

            builder.Services.AddMauiBlazorWebView();
            builder.Services.AddSingleton<AADAuthenticationManager>();
            builder.Services.AddSingleton<HttpClient>();
            builder.Services.AddSingleton<HTTPClientService>();
            builder.Services.AddSingleton<SSHManager>();
            builder.Services.AddSingleton<ARMService>();
            builder.Services.AddMudServices();
            builder.Services.AddBlazorApplicationInsights();
            builder.Services.AddSingleton<ITrayService, TrayService>();
            return builder.Build();
        }
	}
}
