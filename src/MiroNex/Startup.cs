/*
 * Wires up the ASP.NET Core host. ConfigureServices sets up logging, JSON and controllers,
 * ConfigureContainer registers the providers as Autofac singletons, and Configure starts problem
 * detection and builds the HTTP pipeline. The host calls these methods in that order, so the
 * logger exists before any provider is resolved in Configure. The detector receives the same
 * singleton instances as any other resolver of these interfaces.
 */
using System.Reflection;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using MiroNex.Common;
using MiroNex.Controllers;
using MiroNex.Middleware;
using MiroNex.ProblemsDetector;
using MiroNex.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;

namespace MiroNex;

public class Startup
{
    public void Configure(IApplicationBuilder app)
    {
        var lifetimeScope = app.ApplicationServices.GetAutofacRoot();
        var structureProvider = lifetimeScope.Resolve<IMonitoringStructureProvider>();
        var problemsProvider = lifetimeScope.Resolve<IProblemsProvider>();
        var totalInfoProvider = lifetimeScope.Resolve<ITotalMonitoringInfoProvider>();
        
        var problemDetector = new ProblemDetector(structureProvider, problemsProvider, totalInfoProvider);
        // Runs on the thread pool without being awaited, so pipeline setup carries on and
        // exceptions from StartChecking do not reach this method.
        Task.Run(() => problemDetector.StartChecking());

        var exeDir = AppDomain.CurrentDomain.BaseDirectory;
        var webUiPath = Path.Combine(exeDir, "MonitoringWeb");
        // Without the MonitoringWeb folder the method returns here, so no static files, routing,
        // controllers or NotFoundMiddleware are added.
        if (!Directory.Exists(webUiPath)) return;

        var fileProvider = new PhysicalFileProvider(webUiPath);

        var options = new FileServerOptions
        {
            EnableDefaultFiles = true,
            FileProvider = fileProvider,
        };
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = fileProvider,
        });
        app.UseRouting();
        app.UseFileServer(options);
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
        });
        // Because it is added last, it only sees requests that no earlier middleware or endpoint
        // handled.
        app.UseMiddleware<NotFoundMiddleware>();
    }
    
    public void ConfigureContainer(ContainerBuilder builder)
    {
        builder.RegisterType<SettingsProvider>().As<ISettingsProvider>().SingleInstance();
        builder.RegisterType<MonitoringStructureProvider>().As<IMonitoringStructureProvider>().SingleInstance();
        builder.RegisterType<ProblemsDbProvider>().As<IProblemsProvider>().SingleInstance();
        builder.RegisterType<TotalMonitoringInfoProvider>().As<ITotalMonitoringInfoProvider>().SingleInstance();
        builder.RegisterType<AuthProvider>().As<IAuthProvider>().SingleInstance();
        builder.RegisterType<MonitoringWebApiService>().As<IMonitoringWebApiService>().SingleInstance();

    }

    public void ConfigureServices(IServiceCollection services)
    {
        MonitoringLogger.CreateLogger();

        var monitoringWebApi = Assembly.Load("MiroNex"); 
        services.AddLogging();
        services.AddControllers().AddJsonOptions(options =>
        {
            // A null naming policy keeps property names exactly as declared instead of converting
            // them to camelCase.
            options.JsonSerializerOptions.PropertyNamingPolicy = null;
        }).PartManager.ApplicationParts.Add(new AssemblyPart(monitoringWebApi));
        services.AddDbContext<ProblemsDbContext>();
        services.AddRouting();
    }
}
