/*
 * Installs or removes the app as a Windows service by running the sc tool, driven by command-line
 * flags. Start parses the flags first and then runs install, uninstall, or both in that order.
 * Each step starts sc, waits up to five minutes, and prints a console message when sc exits with a
 * nonzero code. Any exception ends the current sequence without output.
 */
using System.Diagnostics;

namespace MiroNex.Windows;

public class WindowsServiceManager
{
    /// <summary>
    /// The same value as MonitoringGlobals.AppName, which the other sc commands use directly.
    /// </summary>
    private const string ServiceName = MonitoringGlobals.AppName;
    /// <summary>
    /// 300000 ms is five minutes.
    /// </summary>
    private const int TimeoutMs = 300000;

    private readonly string _currentAppLocation;
    private readonly string _currentProcessName;

    private bool _install;
    private bool _uninstall;

    public WindowsServiceManager()
    {
        // InstallService joins these two values into the service binary path.
        _currentAppLocation = AppDomain.CurrentDomain.BaseDirectory;
        _currentProcessName = AppDomain.CurrentDomain.FriendlyName;
    }

    /// <summary>
    /// When both the install and uninstall flags are set, the service is created and then removed
    /// right away.
    /// </summary>
    public void Start(string[] args)
    {
        ProcessCommandLineArgs(args);

        if (_install) InstallService();

        if (_uninstall) DeleteService();
    }


    /// <summary>
    /// Flags are only ever set and never cleared, so repeated calls add up. Unknown arguments are
    /// ignored, and each of the three spellings for an action sets the same flag; for example,
    /// {"-i", "/uninstall"} sets both.
    /// </summary>
    public void ProcessCommandLineArgs(string[] args)
    {
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "-i":
                case "-install":
                case "/install":
                    _install = true;
                    break;
                case "-u":
                case "-uninstall":
                case "/uninstall":
                    _uninstall = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the service, starts it, then sets its failure recovery. Only a failed create stops
    /// the sequence; errors from start or from the recovery setting are printed and the next step
    /// still runs.
    /// </summary>
    private void InstallService()
    {
        Console.WriteLine("Installation...");

        try
        {
            //sc create MiroNex binpath= "..............\\MiroNex.exe" start= auto
            using (var process = new Process())
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "SC";

                // sc needs a space after binpath= and after start=. The path is quoted, and start=
                // auto starts the service at boot.
                process.StartInfo.Arguments =
                    $"create {ServiceName} binpath= \"{_currentAppLocation}{_currentProcessName}.exe\" start= auto";

                process.Start();
                // If sc is still running after the timeout, HasExited is false and no exit code is
                // read, so the step counts as done.
                process.WaitForExit(TimeoutMs);

                if (process.HasExited && process.ExitCode != 0)
                {
                    Console.WriteLine("Service create error " + process.ExitCode);
                    return;
                }
            }

            //sc start MiroNex
            using (var process = new Process())
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "SC";

                process.StartInfo.Arguments = $"start {MonitoringGlobals.AppName}";

                process.Start();
                process.WaitForExit(TimeoutMs);

                if (process.HasExited && process.ExitCode != 0)
                {
                    Console.WriteLine("Service start error " + process.ExitCode);
                }
            }

            //sc failure MiroNex reset= 86400 actions= restart/5000
            using (var process = new Process())
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "SC";

                // reset= 86400 clears the failure count after one day (86400 s), and restart/5000
                // restarts the service 5000 ms after a failure.
                process.StartInfo.Arguments =
                    $"failure {MonitoringGlobals.AppName} reset= 86400 actions= restart/5000";

                process.Start();
                process.WaitForExit(TimeoutMs);

                if (process.HasExited && process.ExitCode != 0)
                {
                    Console.WriteLine("Service configuring error " + process.ExitCode);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Stops the service, then deletes it; the delete runs even when the stop reported an error.
    /// </summary>
    private void DeleteService()
    {
        Console.WriteLine("Uninstall...");

        try
        {
            //sc stop MiroNex
            using (var process = new Process())
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "SC";

                process.StartInfo.Arguments = $"stop {MonitoringGlobals.AppName}";

                process.Start();
                process.WaitForExit(TimeoutMs);

                if (process.HasExited && process.ExitCode != 0) Console.WriteLine("Service stop error " + process.ExitCode);
            }

            //sc delete MiroNex
            using (var process = new Process())
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "SC";

                process.StartInfo.Arguments = $"delete {MonitoringGlobals.AppName}";

                process.Start();
                process.WaitForExit(TimeoutMs);

                if (process.HasExited && process.ExitCode != 0)
                    Console.WriteLine("Service delete error " + process.ExitCode);
            }
        }
        catch
        {
        }
    }
}
