/*
 * Entry point. With any command-line arguments it only installs or removes the Windows service;
 * otherwise it runs the web host. On Windows it first tries to open the port in the firewall, and
 * it ties the host's lifetime to the Windows service manager or to systemd.
 */
using System.IO;
using MiroNex.Windows;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;

namespace MiroNex;

public class Program
{
    public static void Main(string[] args)
    {
        if (args.Length != 0)
        {
            var windowsServiceManager = new WindowsServiceManager();
            windowsServiceManager.Start(args);
        }
        else
        {
            var port = MonitoringGlobals.WebAppPort;
            if (MonitoringGlobals.IsWindows) WindowsNetworkManager.TryOpenNetworkPort(port, $"MONITORING_{port}", "TCP");
            CreateHostBuilder(port).Build().Run();
        }
    }
    private static IHostBuilder CreateHostBuilder(int port)
    {
        var httpPrefix = $"http://*:{port}/";
        var hostBuilder = Host.CreateDefaultBuilder()
            .UseServiceProviderFactory(new Autofac.Extensions.DependencyInjection.AutofacServiceProviderFactory())
            .ConfigureWebHostDefaults(opts =>
            {
                // The content root is the assembly's folder, so relative content paths do not
                // depend on the current working directory.
                opts
                    .UseKestrel()
                    .UseContentRoot(Path.GetDirectoryName(typeof(Program).Assembly.Location))
                    .UseUrls(httpPrefix)
                    .UseStartup<Startup>();
            });
        if (MonitoringGlobals.IsWindows) hostBuilder.UseWindowsService();
        else hostBuilder.UseSystemd();
        return hostBuilder;
    }
}
