/*
 * Puts an icon in the Windows tray from a file. A left click brings the stored main window to the
 * front and then runs the optional ClickHandler; Initialize must run first.
 */
using Hardcodet.Wpf.TaskbarNotification.Interop;
using valvoTra.Services;

namespace valvoTra.Platforms.Windows;

public class TrayService : ITrayService
{
    private WindowsTrayIcon tray;
    public Action ClickHandler { get; set; }

    public void Initialize()
    {
        tray = new WindowsTrayIcon("Platforms/Windows/trayicon.ico");
        tray.LeftClick = () =>
        {
            WindowExtensions.BringToFront();
            // ClickHandler may be unset; the window is still raised.
            ClickHandler?.Invoke();
        };
    }
}
