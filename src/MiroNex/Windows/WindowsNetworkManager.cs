/*
 * Asks netsh to add a Windows Firewall port opening for the current profile and waits for it to
 * finish, logging any failure instead of throwing.
 */
using System.Diagnostics;

namespace MiroNex.Windows
{
    public static class WindowsNetworkManager
    {
        public static void TryOpenNetworkPort(int port, string ruleName, string protocol)
        {
            // One minute, or 60000 ms.
            var timeOut = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            try
            {
                using var process = new Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardError = true;
                process.EnableRaisingEvents = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = "netsh.exe";
                // The rule name gets a _CURRENT suffix, for example MONITORING_8889_CURRENT for
                // the default port passed in from Program.
                process.StartInfo.Arguments =
                    $"firewall add portopening protocol={protocol} port={port} name={ruleName}_CURRENT mode=enable profile=CURRENT scope=ALL";
                process.Start();
                // The timeout exception lands in the catch below, so callers never see an
                // exception from this method.
                if (!process.WaitForExit(timeOut))
                    throw new TimeoutException("Could not wait for the completion of Netsh");
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e, $"An unknown error occurred when opening the port {port}");
            }
        }

    }
}
