namespace valvoTra.Services
{
    /// <summary>
    /// The notify-area icon (TrayService on Windows): Initialize shows it, and a left click runs
    /// ClickHandler.
    /// </summary>
    public interface ITrayService
    {
        void Initialize();
        Action ClickHandler { get; set; }
    }
}
