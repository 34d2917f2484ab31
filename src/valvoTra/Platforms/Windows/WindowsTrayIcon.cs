/*
 * Registers a window class whose procedure is a managed delegate, creates a message-only window of
 * that class, then adds the icon with NIM_ADD naming that window and a private callback message.
 * The order matters: the class must be registered before CreateWindowEx looks it up by name, and
 * the window handle must exist before the icon data refers to it. The shell then sends the
 * callback message for mouse activity on the icon, the procedure raises LeftClick on a left-button
 * release, and every message goes on to DefWindowProc.
 */
using System.Runtime.InteropServices;

namespace Hardcodet.Wpf.TaskbarNotification.Interop;

/// <summary>
/// A notify-area icon loaded from an .ico file, through Shell_NotifyIcon and a hidden message
/// window; a left click on it runs LeftClick.
/// </summary>
public class WindowsTrayIcon
{
    /// <summary>
    /// The shell sends this message to the message-only window for mouse activity on the icon; a
    /// value in the app range keeps it apart from system messages.
    /// </summary>
    private const int TrayCallbackMessage = 0x8001; // WM_APP + 1
    private const int LeftButtonUp = 0x0202;        // WM_LBUTTONUP
    // Kept in a field so the delegate lives as long as the window that calls it.
    private readonly WindowProcedure _windowProcedure;

    /// <summary>
    /// Read at each click, so it may be set after construction; when null, clicks do nothing.
    /// </summary>
    public Action LeftClick { get; set; }

    public WindowsTrayIcon(string iconFile)
    {
        _windowProcedure = (window, message, wParam, lParam) =>
        {
            // With no version set in the icon data, lParam carries the mouse message itself, so
            // moves and other buttons fall through.
            if (message == TrayCallbackMessage && (int)lParam == LeftButtonUp)
            {
                LeftClick?.Invoke();
            }
            return DefWindowProc(window, message, wParam, lParam);
        };
        var windowClass = new WindowClass { WndProc = Marshal.GetFunctionPointerForDelegate(_windowProcedure), ClassName = "valvoTraTrayIcon" };
        RegisterClass(ref windowClass);
        // HWND_MESSAGE (-3): a message-only window.
        IntPtr messageWindow = CreateWindowEx(0, windowClass.ClassName, "", 0, 0, 0, 0, 0, new IntPtr(-3), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        // Size tells the shell which layout of the structure it is given, and Window with Id
        // together name this icon.
        var iconData = new NotifyIconData
        {
            Size = Marshal.SizeOf<NotifyIconData>(),
            Window = messageWindow,
            Id = 1,
            Flags = 0x1 | 0x2 | 0x4, // NIF_MESSAGE | NIF_ICON | NIF_TIP
            CallbackMessage = TrayCallbackMessage,
            // IMAGE_ICON, LR_LOADFROMFILE
            Icon = LoadImage(IntPtr.Zero, Path.Combine(AppContext.BaseDirectory, iconFile), 1, 16, 16, 0x10),
            Tip = "valvoTra"
        };
        Shell_NotifyIcon(0, ref iconData); // NIM_ADD
    }

    private delegate IntPtr WindowProcedure(IntPtr window, int message, IntPtr wParam, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WindowClass
    {
        public uint Style;
        public IntPtr WndProc;
        public int ClassExtra;
        public int WindowExtra;
        public IntPtr Instance;
        public IntPtr Icon;
        public IntPtr Cursor;
        public IntPtr Background;
        public string MenuName;
        public string ClassName;
    }

    /// <summary>
    /// Field order and fixed string lengths follow the Unicode NOTIFYICONDATA layout, so every
    /// field lands where the shell reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct NotifyIconData
    {
        public int Size;
        public IntPtr Window;
        public int Id;
        public int Flags;
        public int CallbackMessage;
        public IntPtr Icon;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Tip;
        public int State;
        public int StateMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Info;
        public int TimeoutOrVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string InfoTitle;
        public int InfoFlags;
        public Guid Item;
        public IntPtr BalloonIcon;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern ushort RegisterClass(ref WindowClass windowClass);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

    [DllImport("user32.dll")]
    private static extern IntPtr DefWindowProc(IntPtr window, int message, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr LoadImage(IntPtr instance, string name, int type, int width, int height, int load);

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern bool Shell_NotifyIcon(int message, ref NotifyIconData data);
}
