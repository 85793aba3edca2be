/*
 * Starts the Kestrel web host on the configured port; Start blocks until shutdown.
 */
using Gardalor.WebApiServer.Kestrel;


namespace MiroNex.NetCore.Debian
{
    class Program
    {
        static void Main(string[] args)
        {
            KestrelServer server = new KestrelServer();
            server.Start(MonitoringGlobals.WebAppPort);
        }
    }
}
