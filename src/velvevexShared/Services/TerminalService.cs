using System.Diagnostics;

namespace velvevexShared.Services
{
    /// <summary>
    /// Runs commands through the OS shell, or opens them in a new terminal window.
    /// </summary>
    public static class TerminalService
    {
        /// <summary>
        /// waitForOutput true runs the command through cmd ("W") or sh ("M", "L"), waits, and
        /// returns its stdout and stderr. false opens the command in a new terminal window for the
        /// person to use and returns an empty string at once. allowCommands changes nothing.
        /// </summary>
        public static string CallCommand(string command, string osType, bool waitForOutput, IOutputService outputService, bool allowCommands)
        {
            ProcessStartInfo startInfo;
            if (waitForOutput)
            {
                startInfo = osType == "W" ? new ProcessStartInfo("cmd.exe", new[] { "/c", command }) : new ProcessStartInfo("sh", new[] { "-c", command });
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
            }
            else if (osType == "W")
            {
                startInfo = new ProcessStartInfo("cmd.exe", new[] { "/c", "start", "cmd.exe", "/k", command });
            }
            else if (osType == "M")
            {
                startInfo = new ProcessStartInfo("osascript", new[] { "-e", $"tell application \"Terminal\" to do script \"{command.Replace("\"", "\\\"")}\"" });
            }
            else
            {
                startInfo = new ProcessStartInfo("x-terminal-emulator", new[] { "-e", "sh", "-c", command });
            }
            startInfo.UseShellExecute = false;

            try
            {
                using Process process = Process.Start(startInfo);
                if (!waitForOutput)
                {
                    return string.Empty;
                }
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
            catch (Exception ex)
            {
                outputService.WriteError($"Could not run {command}: {ex.Message}");
                return string.Empty;
            }
        }
    }
}
