/*
 * Checks what survives a restart and how saving changes the settings file. A fresh host deletes
 * the settings and login files, and a host started with fresh: false keeps them, so one test can
 * span several hosts. Some tests read the settings JSON directly to see which servers each system
 * holds. The file also covers name lookups running during saves, and both forms of the email
 * settings API.
 */
using System.Net;
using System.Text.Json.Nodes;
using MiroNex.Settings;
using Xunit;
using static MiroNex.Tests.MiroNexHost;

namespace MiroNex.Tests;

public class SettingsTests
{
    [Fact]
    public async Task LanguageIsKeptAcrossARestart()
    {
        // The language is changed and the host is disposed; the restarted host must read it back
        // from the kept settings.
        using (var host = new MiroNexHost())
            Assert.Equal(HttpStatusCode.OK, (await host.Client().GetAsync("/api/ChangeLanguage?newLanguage=ru")).StatusCode);

        using var restarted = new MiroNexHost(fresh: false);
        Assert.Equal("ru", await restarted.Client().GetStringAsync("/api/GetLanguage"));
    }

    [Fact]
    public async Task MonitoredStructureIsKeptAcrossRestartsAndADetachedServerLeavesIt()
    {
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();
        using (var host = new MiroNexHost())
        {
            var saved = await host.Client().PostAsync("/api/SaveMonitoringServers",
                Json(Structure(Guid.NewGuid(), (first, "first", "10.1.0.1", new[] { Guid.NewGuid() }), (second, "second", "10.1.0.2", new Guid[0]))));
            Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        }

        using (var restarted = new MiroNexHost(fresh: false))
        {
            var client = restarted.Client();
            var servers = (await GetJson(client, $"/api/GetAllInfo?{Root}"))["Servers"]!.AsArray();
            // Order sorts the names, so the check does not depend on the order in which they are
            // stored.
            Assert.Equal(new[] { "first", "second" }, servers.Select(s => (string)s!["ServerName"]!).Order());
            // The first server keeps its one camera across the restart.
            Assert.Single(servers.Single(s => (string)s!["ServerName"]! == "first")!["Cameras"]!.AsArray());

            // DetachServer takes the server id as a string in Data. Only the second server is left
            // after the next restart.
            var detached = await client.PostAsync("/api/DetachServer", Json(WithAuth(first.ToString())));
            Assert.Equal(HttpStatusCode.OK, detached.StatusCode);
        }

        using var again = new MiroNexHost(fresh: false);
        var left = (await GetJson(again.Client(), $"/api/GetAllInfo?{Root}"))["Servers"]!.AsArray();
        Assert.Equal(second.ToString(), (string)left.Single()!["ServerId"]!);
    }

    [Fact]
    public async Task SavingASystemTakesItsServersFromOtherSystemsAndDropsSystemsLeftEmpty()
    {
        Guid systemA = Guid.NewGuid(), systemB = Guid.NewGuid(), systemC = Guid.NewGuid();
        Guid s1 = Guid.NewGuid(), s2 = Guid.NewGuid(), s3 = Guid.NewGuid();
        using (var host = new MiroNexHost())
        {
            var client = host.Client();
            // Each later save lists a server already held by an earlier system, and the new system
            // takes it over. s2 moves from A to B and s3 from B to C, so each system ends with one
            // server.
            await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(systemA, (s1, "s1", "10.2.0.1", new Guid[0]), (s2, "s2", "10.2.0.2", new Guid[0]))));
            await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(systemB, (s2, "s2", "10.2.0.2", new Guid[0]), (s3, "s3", "10.2.0.3", new Guid[0]))));
            await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(systemC, (s3, "s3", "10.2.0.3", new Guid[0]))));
        }

        var systems = ReadSystems();
        Assert.Equal(new[] { s1 }, systems[systemA]);
        Assert.Equal(new[] { s2 }, systems[systemB]);
        Assert.Equal(new[] { s3 }, systems[systemC]);

        // Saving C with only s1 takes s1 from A and replaces C's list, so s3 is no longer
        // monitored.
        using (var host = new MiroNexHost(fresh: false))
            await host.Client().PostAsync("/api/SaveMonitoringServers", Json(Structure(systemC, (s1, "s1", "10.2.0.1", new Guid[0]))));

        // Resaving a system replaces its server list: s3 is no longer monitored, and A is left empty.
        systems = ReadSystems();
        // A is left with no servers and is dropped, so only B and C remain.
        Assert.Equal(new[] { systemB, systemC }.Order(), systems.Keys.Order());
        Assert.Equal(new[] { s1 }, systems[systemC]);
    }

    [Fact]
    public async Task LookupsWhileSystemsAreSavedSeeWholeLists()
    {
        // Built as Startup registers it, without a host whose detector would journal the servers.
        File.Delete(MonitoringGlobals.SettingsFile);
        // The provider is built directly on a SettingsProvider after the settings file has been
        // removed.
        var structure = new MonitoringStructureProvider(new SettingsProvider());
        // A large system to look through, and another one saved again and again meanwhile.
        var servers = Enumerable.Range(0, 300).Select(i => new MonitoringServerInfo($"s{i}", "10.2.1.1", Guid.NewGuid(),
            new List<MonitoringCameraInfo> { new("cam", "10.2.1.2", Guid.NewGuid()) })).ToList();
        // A system of 300 servers, each with one camera, gives the lookups long lists to walk.
        structure.SaveMonitoringServers(new MonitoringStructureInfo(Guid.NewGuid(), servers));

        var saving = true;
        // Two tasks look up random ids that are never found, so each call walks the whole list.
        // The test fails if any lookup throws while the saves replace the lists.
        var lookups = new Func<Guid, string>[] { structure.GetServerNameById, structure.GetCameraNameById }.Select(lookup => Task.Run(() =>
        {
            // Volatile.Read makes sure the loop sees the flag once the saves have finished.
            while (Volatile.Read(ref saving))
                lookup(Guid.NewGuid());
        })).ToArray();
        var system = Guid.NewGuid();
        // Twenty saves of one system, each replacing its single server.
        for (var i = 0; i < 20; i++)
            structure.SaveMonitoringServers(new MonitoringStructureInfo(system,
                new List<MonitoringServerInfo> { new($"saved{i}", "10.2.1.3", Guid.NewGuid(), new List<MonitoringCameraInfo>()) }));
        Volatile.Write(ref saving, false);
        // WhenAll rethrows any exception from a lookup task.
        await Task.WhenAll(lookups);
    }

    /// <summary>
    /// Maps each SystemId in the settings file to its server ids, in stored order.
    /// </summary>
    static Dictionary<Guid, Guid[]> ReadSystems() =>
        JsonNode.Parse(File.ReadAllText(MonitoringGlobals.SettingsFile))!["MonitoringServersInfo"]!.AsArray()
            .ToDictionary(s => Guid.Parse((string)s!["SystemId"]!),
                s => s!["Servers"]!.AsArray().Select(server => Guid.Parse((string)server!["ServerId"]!)).ToArray());

    [Fact]
    public async Task EmailSettingsAreReadAndWrittenInBothForms()
    {
        using var host = new MiroNexHost();
        var client = host.Client();

        // The older form is sent as jsonData in a GET and uses the spellings AdressFrom and
        // SmtpServerAdress, and the names LanguageLocale and SendCameraType.
        var plain = "{\"SmtpAuthorizationType\":2,\"AdressFrom\":\"from@mironex.test\",\"AdressTo\":\"to@mironex.test\",\"SmtpServerAdress\":\"127.0.0.1\",\"SmtpServerPort\":2525,\"LanguageLocale\":\"en\",\"SendCameraType\":true}";
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/SetEmailSettings?{Root}&jsonData={Uri.EscapeDataString(plain)}")).StatusCode);
        var dto = await GetJson(client, $"/api/emailsettings?{Root}");
        Assert.Equal("from@mironex.test", (string)dto["AddressFrom"]!);
        Assert.Equal("127.0.0.1", (string)dto["SmtpServerAddress"]!);
        // SendCameraType in the older form shows up as SendCameraErrors in the DTO form.
        Assert.True((bool)dto["SendCameraErrors"]!);

        // Read back in the older form, a flag that was not posted, SendCameraErrors, comes back as
        // false.
        var posted = await client.PostAsync($"/api/emailsettings?{Root}", Json(new
        {
            SmtpAuthorizationType = 2, AddressFrom = "ops@mironex.test", AddressTo = "a@mironex.test; b@mironex.test",
            SmtpServerAddress = "localhost", SmtpServerPort = 25, MailLocale = "en", SendServerErrors = true
        }));
        Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        var stored = await GetJson(client, $"/api/GetEmailSettings?{Root}");
        Assert.Equal("ops@mironex.test", (string)stored["AdressFrom"]!);
        Assert.Equal("localhost", (string)stored["SmtpServerAdress"]!);
        Assert.False((bool)stored["SendCameraType"]!);

        // An empty AddressFrom is rejected with 400 and a message, and the stored settings stay as
        // they were.
        var empty = await client.PostAsync($"/api/emailsettings?{Root}", Json(new { SmtpAuthorizationType = 2, AddressFrom = "", SmtpServerAddress = "localhost" }));
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal("Address must be specified", await empty.Content.ReadAsStringAsync());
        Assert.Equal("ops@mironex.test", (string)(await GetJson(client, $"/api/GetEmailSettings?{Root}"))["AdressFrom"]!);
    }
}
