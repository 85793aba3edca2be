using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using MiroNex.NetCore.Debian;


namespace Gardalor.WebApiServer.Kestrel
{
    class KestrelServer
    {
        private IWebHost _kestrelServer;

        private bool _isKestrelWorking = false;

        public void Start(int port)
        {
            if (_isKestrelWorking)
                return;

            string url = String.Format("http://*:{0}/", port);

            _kestrelServer = new WebHostBuilder().UseKestrel().UseUrls(url).UseContentRoot(Directory.GetCurrentDirectory())
                .UseStartup<Startup>()
                .Build();
            // Run blocks until the host stops, so the flag is set first: Stop, called from another
            // thread meanwhile, then finds the server running.
            _isKestrelWorking = true;

            _kestrelServer.Run();
        }

        public void Stop()
        {
            // Does nothing unless Start has built the host.
            if (!_isKestrelWorking)
                return;

            _kestrelServer?.StopAsync();
            _kestrelServer?.Dispose();

            _isKestrelWorking = false;
        }
    }
}
