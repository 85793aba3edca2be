/*
 * Runs Main with the install argument and then the uninstall argument while a shell script named
 * SC heads PATH. The script logs every call it gets, and the test then checks the sc commands in
 * their order.
 */
using Xunit;

namespace MiroNex.Tests;

public class ServiceInstallTests
{
    [Fact]
    public void InstallAndUninstallArgumentsRunTheScCommands()
    {
        // A recording sc first on PATH: each call appends its arguments to a log.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var log = Path.Combine(dir, "sc.log");
        var sc = Path.Combine(dir, "SC");
        // The script appends all of its arguments as one line, so each call leaves one line in the
        // log.
        File.WriteAllText(sc, $"#!/bin/sh\necho \"$*\" >> '{log}'\n");
        File.SetUnixFileMode(sc, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        try
        {
            Program.Main(new[] { "-i" });
            Program.Main(new[] { "/uninstall" });
        }
        finally
        {
            // PATH is restored even when Main throws.
            Environment.SetEnvironmentVariable("PATH", path);
        }

        var calls = File.ReadAllLines(log);
        // Install gives create, start and failure; uninstall gives stop and delete, which makes
        // five lines.
        Assert.Equal(5, calls.Length);
        Assert.StartsWith("create MiroNex binpath= ", calls[0]);
        // The create line's binpath ends with the executable path, followed by automatic start.
        Assert.EndsWith(".exe start= auto", calls[0]);
        Assert.Equal(new[]
        {
            "start MiroNex", "failure MiroNex reset= 86400 actions= restart/5000", "stop MiroNex", "delete MiroNex"
        }, calls[1..]);
    }
}
