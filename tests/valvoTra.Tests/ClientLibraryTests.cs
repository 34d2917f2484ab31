using System.Text.Json;
using SSHManWeb.Shared.Models;
using velvevexShared.Models;
using velvevexShared.Services;
using Xunit;

namespace valvoTra.Tests;

/// <summary>
/// Records what the library reports.
/// </summary>
public class RecordingOutput : IOutputService
{
    public List<string> Errors { get; } = new();
    public void WriteError(string error) => Errors.Add(error);
    public void WriteInformation(string message) { }
    public void WriteSuccess(string message) { }
}

/// <summary>
/// Key pairs, settings and key files, and commands of the client library.
/// </summary>
public class ClientLibraryTests
{
    [Theory]
    [MemberData(nameof(KeyTypes))]
    public void EveryKeyTypeIsReadAndSignedByOpenSSH(string keyType)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string key = Path.Combine(folder, "id");
        var pair = CryptoCreator.CreateUserKey(keyType);
        File.WriteAllText(key, pair.PrivateKey);
        File.SetUnixFileMode(key, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.WriteAllText(key + ".pub", pair.PublicKey);
        TestEnvironment.Run("ssh-keygen", "-q", "-t", "ed25519", "-N", "", "-f", Path.Combine(folder, "ca"));

        Assert.Equal(pair.PublicKey, TestEnvironment.Run("ssh-keygen", "-y", "-f", key).Item2.Trim());
        Assert.Equal(0, TestEnvironment.Run("ssh-keygen", "-s", Path.Combine(folder, "ca"), "-I", "test", "-n", "deploy", "-V", "+1h", key + ".pub").Item1);
        Assert.True(File.Exists(key + "-cert.pub"));
    }

    public static IEnumerable<object[]> KeyTypes() => AppConstants.KeyTypes.Select(k => new object[] { k });

    [Fact]
    public void SettingsDefaultThenReadBackWhatWasWritten()
    {
        FileService.DeleteFile(Path.Combine(FileService.AppFolder, FileService.SettingsFileName));
        var settings = FileService.GetSettings();
        Assert.Equal(("L", AppConstants.RSA4K, 0, 0), (settings.OSType, settings.KeyType, settings.ActiveRequests.Count, settings.ActiveGHCerts.Count));

        var output = new RecordingOutput();
        string keyPath = FileService.WriteToFile("request-1", "PRIVATE", output);
        settings.ActiveRequests.Add(new AccessRequestInfoModel(new CertAccessResponseModel { LinuxPrincipal = "deploy", Endpoints = new() { "127.0.0.2" }, CertUTCExpiration = DateTime.UtcNow.AddHours(1) }, keyPath));
        string settingsPath = FileService.WriteToFile(FileService.SettingsFileName, JsonSerializer.Serialize(settings), output, fileType: "velvevex");

        var read = FileService.GetSettings().ActiveRequests.Single();
        Assert.Equal((Path.Combine(TestEnvironment.Home, ".velvevex", "keys", "request-1"), Path.Combine(TestEnvironment.Home, ".velvevex", FileService.SettingsFileName)), (keyPath, settingsPath));
        Assert.Equal(("deploy", "127.0.0.2", keyPath), (read.LinuxPrincipal, read.Endpoints.Single(), read.CertificateLocation));
        Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(keyPath));
        FileService.DeleteFile(keyPath);
        Assert.False(File.Exists(keyPath));

        Assert.Equal("", FileService.WriteToFile("/proc/none/x", "y", output));
        Assert.Single(output.Errors);
        File.Delete(settingsPath);
    }

    [Fact]
    public void CommandsRunWaitedOrOpenInATerminal()
    {
        var output = new RecordingOutput();
        Assert.Equal("out\nerr\n", TerminalService.CallCommand("echo out; echo err >&2", "L", true, output, allowCommands: false));

        File.Delete(TestEnvironment.TerminalLog);
        Assert.Equal("", TerminalService.CallCommand("ssh -i /k deploy@127.0.0.2", "L", false, output, allowCommands: false));
        Assert.True(SpinWait.SpinUntil(() => File.Exists(TestEnvironment.TerminalLog), 5000));
        Assert.Equal("-e sh -c ssh -i /k deploy@127.0.0.2\n", File.ReadAllText(TestEnvironment.TerminalLog));

        TerminalService.CallCommand("x", "M", false, output, allowCommands: false);
        Assert.Single(output.Errors);
    }
}
