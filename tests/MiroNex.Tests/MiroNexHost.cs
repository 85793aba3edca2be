using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Hosting;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MiroNex.Tests;

/// <summary>
/// The program as it starts (Program, then Startup), on a test server, with no settings, login or
/// journal left from an earlier start.
/// </summary>
public class MiroNexHost : WebApplicationFactory<Program>
{
    public static readonly string EmptyPassHash = Sha1(string.Empty);

    public MiroNexHost()
    {
        SqliteConnection.ClearAllPools();
        foreach (var file in new[] { "MiroNexAuth.json", "MiroNexSettings.json", "MiroNexJournal.db", "MiroNexJournal.db-wal", "MiroNexJournal.db-shm" })
            File.Delete(Path.Combine(AppContext.BaseDirectory, file));
    }

    /// <summary>
    /// The host builder that Main builds and runs when started with no arguments (the test server
    /// passes its settings to Main as arguments, which Main takes for service installation).
    /// </summary>
    protected override IHostBuilder CreateHostBuilder() =>
        (IHostBuilder)typeof(Program).GetMethod("CreateHostBuilder", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { MonitoringGlobals.WebAppPort })!;

    public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    public static string Sha1(string text) =>
        Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
}
