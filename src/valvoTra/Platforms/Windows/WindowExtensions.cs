/*
 * Static User32 helpers that act on one window handle stored in Hwnd, which starts as zero and
 * must be set before use. They set the window icon, restore and focus the window, or hide it to
 * the tray.
 */
using static PInvoke.User32;

namespace valvoTra.Platforms.Windows;

public static class WindowExtensions
{
    public static IntPtr Hwnd { get; set; } = new IntPtr();
    public static void SetIcon(string iconFilename)
    {
        // Only SetIcon skips a zero handle. The other helpers pass Hwnd as it is.
        if(Hwnd == IntPtr.Zero)
        {
            return; 
        }
        // Loads a 16x16 icon from the file and sends it with WM_SETICON; a zero wParam sets the
        // small icon.
        var imageHandle = LoadImage(IntPtr.Zero, iconFilename, ImageType.IMAGE_ICON, 16, 16, LoadImageFlags.LR_LOADFROMFILE);
        SendMessage(Hwnd, WindowMessage.WM_SETICON, IntPtr.Zero, imageHandle);
    }

    public static void BringToFront()
    {
        // SW_SHOW undoes the hide from MinimizeToTray, SW_RESTORE brings a minimized window back
        // to normal size, and then focus is given.
        ShowWindow(Hwnd, WindowShowStyle.SW_SHOW);
        ShowWindow(Hwnd, WindowShowStyle.SW_RESTORE);
        SetForegroundWindow(Hwnd);
    }

    public static void MinimizeToTray()
    {
        //the minimize button minimizes the window but doesnt show in taskbar but stays visible, this helps.
        ShowWindow(Hwnd, WindowShowStyle.SW_MINIMIZE);
        ShowWindow(Hwnd, WindowShowStyle.SW_HIDE);
    }
}
