using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace valvoTra.Tests;

/// <summary>
/// Every test runs with HOME in a temporary folder, and with recording x-terminal-emulator,
/// ssh-agent and ssh-add first on PATH that write their arguments to TerminalLog and AgentLog.
/// </summary>
public static class TestEnvironment
{
    public static string Home { get; private set; }
    public static string TerminalLog => Path.Combine(Home, "terminal.log");
    public static string AgentLog => Path.Combine(Home, "agent.log");

    [ModuleInitializer]
    public static void Initialize()
    {
        Home = Directory.CreateTempSubdirectory("valvotra-home").FullName;
        Environment.SetEnvironmentVariable("HOME", Home);
        string bin = Directory.CreateDirectory(Path.Combine(Home, "bin")).FullName;
        foreach (string program in new[] { "x-terminal-emulator", "ssh-agent", "ssh-add" })
        {
            File.WriteAllText(Path.Combine(bin, program), $"#!/bin/sh\necho \"$@\" >> {Path.Combine(Home, program == "x-terminal-emulator" ? "terminal.log" : "agent.log")}\n");
            File.SetUnixFileMode(Path.Combine(bin, program), (UnixFileMode)0b111_101_101);
        }
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    /// <summary>
    /// Runs a program and returns its exit code and output.
    /// </summary>
    public static (int, string) Run(string file, params string[] args)
    {
        var start = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true };
        using var process = Process.Start(start);
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }
}
