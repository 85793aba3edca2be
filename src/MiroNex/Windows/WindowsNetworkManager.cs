using System.Diagnostics;

namespace MiroNex.Windows
{
    public static class WindowsNetworkManager
    {
        /// <summary>
        /// Best effort: any exception, including netsh not finishing within 60000 ms, is logged and
        /// not rethrown, so startup continues.
        /// </summary>
        public static void TryOpenNetworkPort(int port, string ruleName, string protocol)
        {
            var timeOut = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            try
            {
                using var procesZ1 = new Process();
                procesZ1.StartInfo.UseShellExecute = false;
                procesZ1.StartInfo.RedirectStandardOutput = true;
                procesZ1.StartInfo.RedirectStandardInput = true;
                procesZ1.StartInfo.RedirectStandardError = true;
                procesZ1.EnableRaisingEvents = false;
                procesZ1.StartInfo.CreateNoWindow = true;
                procesZ1.StartInfo.FileName = "netsh.exe";
                // The rule is named with a _CURRENT suffix and applies only to the current
                // firewall profile.
                procesZ1.StartInfo.Arguments =
                    $"firewall add portopening protocol={protocol} port={port} name={ruleName}_CURRENT mode=enable profile=CURRENT scope=ALL";
                procesZ1.Start();
                // Success is judged only by netsh finishing in time. The exit code is not read.
                if (!procesZ1.WaitForExit(timeOut))
                    throw new TimeoutException("Could not wait for the completion of Netsh");
            }
            catch (Exception e)
            {
                MonitoringLogger.ErrorLogger.Error(e, $"An unknown error occurred when opening the port {port}");
            }
        }

    }
}
