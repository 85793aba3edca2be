/*
 * Checks the agent push path from end to end: each test starts a fresh host, saves a monitored
 * structure through SaveMonitoringServers, sends agent pushes and reads the result back through
 * GetAllInfo or GetFilteredInfo. The saved structure supplies the names, such as cam1, and the
 * pushes supply the live state under ServerInfo. Both appear side by side on each server of the
 * overview, so the checks read from both.
 */
using System.Net;
using System.Text.Json.Nodes;
using Xunit;
using static MiroNex.Tests.MiroNexHost;

namespace MiroNex.Tests;

public class MonitoringInfoTests
{
    [Fact]
    public async Task PlainAndGzipPushesShowInTheOverview()
    {
        using var host = new MiroNexHost();
        var client = host.Client();
        Guid plain = Guid.NewGuid(), packed = Guid.NewGuid(), camera = Guid.NewGuid();
        // Saves one system with two servers: the first has one camera and the second has none.
        // Structure names the cameras cam1, cam2 and so on, and those names are what the overview
        // shows under Cameras.
        await client.PostAsync("/api/SaveMonitoringServers",
            Json(Structure(Guid.NewGuid(), (plain, "plain", "10.3.0.1", new[] { camera }), (packed, "packed", "10.3.0.2", new Guid[0]))));

        Assert.Equal(HttpStatusCode.OK, (await SendPush(client, Push(plain, new() { [camera] = "Ok" }))).StatusCode);
        // The gzip push carries a Content-Encoding header. The Cpu check further down can only
        // pass if the endpoint unpacked the body and read it.
        Assert.Equal(HttpStatusCode.OK, (await SendPush(client, Push(packed), gzip: true)).StatusCode);

        // ToDictionary throws on a duplicate ServerId, so this line also checks that each server
        // appears only once.
        var servers = (await GetJson(client, $"/api/GetAllInfo?{Root}"))["Servers"]!.AsArray().ToDictionary(s => Guid.Parse((string)s!["ServerId"]!));
        Assert.Equal(2, servers.Count);
        var cameraInfo = servers[plain]!["ServerInfo"]!["Cameras"]!.AsArray().Single()!;
        Assert.Equal("Ok", (string)cameraInfo["Status"]!);
        Assert.Equal(2.5, (double)cameraInfo["StreamsStatuses"]!["Main"]!["VideoMbps"]!);
        // Cameras comes from the saved structure and ServerInfo.Cameras from the push, so this
        // line and the status line above check the two different sources.
        Assert.Equal("cam1", (string)servers[plain]!["Cameras"]!.AsArray().Single()!["Name"]!);
        Assert.Equal(12.5, (double)servers[packed]!["ComputerInfo"]!["Cpu"]!);

        // The SHA-1 of "x" is not the empty-password hash that root has on a fresh host, so the
        // overview answers 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"/api/GetAllInfo?login=root&pass={Sha1("x")}")).StatusCode);
    }

    [Fact]
    public async Task FilteredOverviewCutsServersAndChannelsAndKeepsASilentServer()
    {
        using var host = new MiroNexHost();
        var client = host.Client();
        Guid pushing = Guid.NewGuid(), silent = Guid.NewGuid(), kept = Guid.NewGuid(), cut = Guid.NewGuid();
        await client.PostAsync("/api/SaveMonitoringServers",
            Json(Structure(Guid.NewGuid(), (pushing, "pushing", "10.4.0.1", new[] { kept, cut }), (silent, "silent", "10.4.0.2", new Guid[0]))));
        // Pushed once with no ServerInfo: the server stays in the overview without one.
        await SendPush(client, WithAuth(new { ServerId = silent, ServerName = "silent", ServerUrl = "", LocalTime = DateTime.Now }));
        await SendPush(client, Push(pushing, new() { [kept] = "Ok", [cut] = "Ok" }));

        // Posts a filter, asserts OK and returns only the Servers array of the answer.
        async Task<JsonArray> Filtered(object request)
        {
            var response = await client.PostAsync($"/api/GetFilteredInfo?{Root}", Json(request));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonNode.Parse(await response.Content.ReadAsStringAsync())!["Servers"]!.AsArray();
        }

        // AvailableServers keeps only the listed server, even though its push carried no
        // ServerInfo.
        var byServer = await Filtered(new { AvailableServers = new[] { silent } });
        Assert.Equal(silent.ToString(), (string)byServer.Single()!["ServerId"]!);

        // A channel filter drops no server: both stay, and the pushing server is cut down to the
        // kept camera.
        var byChannel = await Filtered(new { AvailableChannels = new[] { kept } });
        Assert.Equal(2, byChannel.Count);
        var pushed = byChannel.Single(s => (string)s!["ServerId"]! == pushing.ToString())!;
        // The camera is cut both from the structure cameras and from the pushed ServerInfo
        // cameras.
        Assert.Equal(kept.ToString(), (string)pushed["Cameras"]!.AsArray().Single()!["Id"]!);
        Assert.Equal(kept.ToString(), (string)pushed["ServerInfo"]!["Cameras"]!.AsArray().Single()!["Id"]!);
        // The silent server stays in the answer with a null ServerInfo; it is not dropped.
        Assert.Null(byChannel.Single(s => (string)s!["ServerId"]! == silent.ToString())!["ServerInfo"]);
        // The stored state stays whole: the overview still shows both cameras.
        var whole = (await GetJson(client, $"/api/GetAllInfo?{Root}"))["Servers"]!.AsArray().Single(s => (string)s!["ServerId"]! == pushing.ToString())!;
        Assert.Equal(2, whole["Cameras"]!.AsArray().Count);
        Assert.Equal(2, whole["ServerInfo"]!["Cameras"]!.AsArray().Count);

        // An empty filter object returns every server.
        Assert.Equal(2, (await Filtered(new { })).Count);
    }
}
