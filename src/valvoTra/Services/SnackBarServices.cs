using MudBlazor;
using velvevexShared.Services;

namespace valvoTra.Services
{
    /// <summary>
    /// Implements IOutputService by sending messages to the MudBlazor snackbar. Errors use Error
    /// severity, while information and success both use the default severity, so they look the
    /// same.
    /// </summary>
    public class SnackBarServices : IOutputService
    {
        private ISnackbar _snackbar;

        public SnackBarServices(ISnackbar snackbar)
        {
            _snackbar = snackbar;
        }

        public void WriteError(string error)
        {
            _snackbar.Add(error, severity: Severity.Error);

        }

        public void WriteInformation(string message)
        {
            _snackbar.Add(message);
        }
        public void WriteSuccess(string message)
        {
            _snackbar.Add(message);
        }
    }
}
