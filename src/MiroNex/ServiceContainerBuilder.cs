/*
 * Builds the Autofac container for the web app and starts background problem detection.
 * ConfigureServices first configures logging and registers the settings, structure, problems
 * database, total-info, auth and web API providers as singletons. It then adds ASP.NET Core
 * services, with controllers taken from a separately loaded assembly, and copies them into
 * Autofac. After the container is built, it resolves three providers and launches a
 * ProblemDetector on the thread pool.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using MiroNex.Common;
using MiroNex.Controllers;
using MiroNex.ProblemsDetector;
using MiroNex.Settings;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;

namespace MiroNex
{
    public class ServiceContainerBuilder
    {
        public IContainer ConfigureServices(IServiceCollection services)
        {
            var builder = new ContainerBuilder();

            //init logger
            MonitoringLogger.CreateLogger();

            builder.RegisterType<SettingsProvider>().As<ISettingsProvider>().SingleInstance();
            builder.RegisterType<MonitoringStructureProvider>().As<IMonitoringStructureProvider>().SingleInstance();

            //db
            builder.RegisterType<ProblemsDbProvider>().As<IProblemsProvider>().SingleInstance();
            builder.RegisterType<TotalMonitoringInfoProvider>().As<ITotalMonitoringInfoProvider>()
                .SingleInstance();
            
            //builder
            builder.RegisterType<AuthProvider>().As<IAuthProvider>().SingleInstance();
            builder.RegisterType<MonitoringWebApiService>().As<IMonitoringWebApiService>().SingleInstance();

            // Assembly.Load by name throws if MiroNex.NetCore cannot be found. Its controllers are
            // discovered only because it is added as an application part below.
            var asm = Assembly.Load("MiroNex.NetCore");
            services.AddLogging();
            // A null naming policy keeps property names exactly as declared in the JSON output,
            // instead of the camelCase that ASP.NET Core uses by default.
            services.AddControllers().AddJsonOptions(options => 
                options.JsonSerializerOptions.PropertyNamingPolicy = null)
                .PartManager.ApplicationParts.Add(new AssemblyPart(asm));
            services.AddDbContext<ProblemsDbContext>();
            services.AddRouting();

            // Populate copies the service collection into Autofac. It has to follow every
            // services.Add call, because services added later would not reach the container.
            builder.Populate(services);

            var serviceProvider = builder.Build();

            //add problem detector
            var structureProvider = serviceProvider.Resolve<IMonitoringStructureProvider>();
            var problemsProvider = serviceProvider.Resolve<IProblemsProvider>();
            var totalMonitoringInfoProvider = serviceProvider.Resolve<ITotalMonitoringInfoProvider>();
            // The detector is created by hand but gets the same singleton instances the container
            // hands out elsewhere.
            var problemDetector = new ProblemDetector(structureProvider,problemsProvider,totalMonitoringInfoProvider);
            // The task is not awaited, so ConfigureServices returns while checking goes on in the
            // background.
            Task.Run(()=> problemDetector.StartChecking());
            
            return serviceProvider;
        }
    }
}
