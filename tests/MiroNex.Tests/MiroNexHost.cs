using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiroNex.Tests;

/// <summary>
/// The program as it starts (Program, then Startup), on a test server. A fresh host starts with no
/// settings or login left from an earlier start; a restart keeps them. The journal is shared: the
/// detectors of earlier hosts go on writing to it, so each test looks only at its own new servers.
/// </summary>
public class MiroNexHost : WebApplicationFactory<Program>
{
    public static readonly string EmptyPassHash = Sha1(string.Empty);
    public static readonly string Root = $"login=root&pass={EmptyPassHash}";

    // Agents are taken as silent after two seconds, so that the detector's delays pass in seconds
    // and still stand well above its one-second cycle.
    static MiroNexHost() => MonitoringGlobals.MaxAgentPushPeriodMs = 2000;

    public MiroNexHost(bool fresh = true)
    {
        if (!fresh) return;
        File.Delete(MonitoringGlobals.AuthFile);
        File.Delete(MonitoringGlobals.SettingsFile);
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

    public static StringContent Json(object value) => new(JsonSerializer.Serialize(value), Encoding.UTF8, "application/json");

    public static object WithAuth(object data) => new { Login = "root", Password = EmptyPassHash, Data = data };

    /// <summary>One monitored system; each server is (id, name, ip, camera ids).</summary>
    public static object Structure(Guid systemId, params (Guid Id, string Name, string Ip, Guid[] Cameras)[] servers) =>
        WithAuth(new
        {
            SystemId = systemId,
            Servers = servers.Select(s => new
            {
                ServerName = s.Name, ServerIp = s.Ip, ServerId = s.Id,
                CameraInfos = s.Cameras.Select((c, i) => new { CameraName = $"cam{i + 1}", CameraIp = $"{s.Ip}{i + 1}", CameraId = c })
            })
        });

    /// <summary>An agent's push: the server's state with one camera status each, and archive flags.</summary>
    public static object Push(Guid serverId, Dictionary<Guid, string>? cameras = null, object? archiveErrors = null) =>
        WithAuth(new
        {
            ServerId = serverId, ServerName = "agent", ServerUrl = "http://agent", LocalTime = DateTime.Now,
            ComputerInfo = new { Cpu = 12.5, RamMb = 2048.0 },
            ServerInfo = new
            {
                ServerVersion = "4.1",
                Cameras = (cameras ?? new()).Select(c => new
                {
                    Id = c.Key, Name = "cam", Status = c.Value,
                    StreamsStatuses = new Dictionary<string, object> { ["Main"] = new { IsEnabled = true, VideoMbps = 2.5 } }
                }),
                Problems = new { ArchiveErrors = archiveErrors }
            }
        });

    public static async Task<HttpResponseMessage> SendPush(HttpClient client, object push, bool gzip = false)
    {
        if (!gzip) return await client.PostAsync("/api/SaveMonitoringInfo", Json(push));
        var packed = new MemoryStream();
        using (var zip = new GZipStream(packed, CompressionMode.Compress, true))
            zip.Write(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(push)));
        var content = new ByteArrayContent(packed.ToArray());
        content.Headers.ContentEncoding.Add("gzip");
        return await client.PostAsync("/api/SaveMonitoringInfo", content);
    }

    public static async Task<JsonNode> GetJson(HttpClient client, string path) => JsonNode.Parse(await client.GetStringAsync(path))!;

    public static async Task<JsonArray> Journal(HttpClient client, object filter) =>
        (await GetJson(client, $"/api/GetWithFilter?{Root}&jsonData={Uri.EscapeDataString(JsonSerializer.Serialize(filter))}")).AsArray();

    /// <summary>Pushes (when given) every 300 ms until the condition holds; fails after 30 s.</summary>
    public static async Task Until(Func<Task<bool>> condition, HttpClient? client = null, object? push = null)
    {
        for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; await Task.Delay(300))
        {
            if (push != null) await SendPush(client!, push);
            if (await condition()) return;
        }
        Assert.Fail("condition not met in 30 s");
    }
}
