/*
 * Configures the web host so that services resolve through an Autofac provider, and the request
 * pipeline serves the MonitoringWeb folder's files, routes controller endpoints and redirects
 * unmatched requests to /index.html.
 */
using System;
using System.IO;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using MiroNex.Middleware;


namespace MiroNex.NetCore.Debian
{
    public class Startup
    {
        public IConfiguration Configuration { get; private set; }

        public ILifetimeScope AutofacContainer { get; private set; }

        public void Configure(IApplicationBuilder app)
        {
            AutofacContainer = app.ApplicationServices.GetAutofacRoot();

            var initialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MonitoringWeb");

            // Without this folder the pipeline gets no middleware at all, so controllers are not
            // mapped either.
            if (!Directory.Exists(initialDirectory))
                return;

            PhysicalFileProvider fileProvider = new PhysicalFileProvider(initialDirectory);

            FileServerOptions fileServerOptions = new FileServerOptions
            {
                EnableDefaultFiles = true,
                FileProvider = fileProvider
            };

            app.UseStaticFiles(new StaticFileOptions { FileProvider = fileProvider });

            app.UseRouting();

            app.UseFileServer(fileServerOptions);

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
            // Registered last, so it only sees requests that static files and endpoints passed on;
            // their 404 becomes the redirect.
            app.UseMiddleware<NotFoundMiddleware>();
        }

        public IServiceProvider ConfigureServices(IServiceCollection services)
        {
            ServiceContainerBuilder builder = new ServiceContainerBuilder();
            // Replaces the default container; Configure later reassigns this property from the
            // built root.
            AutofacContainer = builder.ConfigureServices(services);

            return new AutofacServiceProvider(AutofacContainer);
        }
    }
}
