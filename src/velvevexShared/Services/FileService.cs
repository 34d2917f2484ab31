using System.Text.Json;
using SSHManWeb.Shared.Models;
using velvevexShared.Models;

namespace velvevexShared.Services
{
    /// <summary>
    /// Keeps the settings file and, in a folder beneath it, the key files, in one folder in the
    /// user's home.
    /// </summary>
    public static class FileService
    {
        public const string SettingsFileName = "velvevexSetting.json";

        public static string AppFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velvevex");

        /// <summary>
        /// fileType "velvevex" writes into the app folder, any other into its keys folder. Returns
        /// the full path, or an empty string when the write failed.
        /// </summary>
        public static string WriteToFile(string fileName, string content, IOutputService outputService, string fileType = "key")
        {
            try
            {
                string folder = fileType == "velvevex" ? AppFolder : Path.Combine(AppFolder, "keys");
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, fileName);
                File.WriteAllText(path, content);
                if (!OperatingSystem.IsWindows())
                {
                    File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }
                return path;
            }
            catch (Exception ex)
            {
                outputService.WriteError($"Could not write {fileName}: {ex.Message}");
                return string.Empty;
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static SettingsModel GetSettings()
        {
            string path = Path.Combine(AppFolder, SettingsFileName);
            if (File.Exists(path))
            {
                return JsonSerializer.Deserialize<SettingsModel>(File.ReadAllText(path));
            }
            return new SettingsModel
            {
                OSType = OperatingSystem.IsWindows() ? "W" : OperatingSystem.IsMacOS() ? "M" : "L",
                KeyType = AppConstants.KeyTypes[0]
            };
        }
    }
}
