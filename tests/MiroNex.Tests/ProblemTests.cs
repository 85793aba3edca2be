/*
 * Drives the problem detector and reads its results from the journal. The tests push agent states
 * in a loop through Until, then count journal entries for each server and problem id through
 * GetWithFilter. The journal outlives each host, so every count is limited to servers created in
 * that test. The file also checks the archive flag rule on its own, and the mail sent for a new
 * problem to a local SMTP server.
 */
using System.Text.Json.Nodes;
using MiroNex.ProblemsDetector;
using MiroNex.WebJson;
using netDumbster.smtp;
using Xunit;
using static MiroNex.Tests.MiroNexHost;

namespace MiroNex.Tests;

public class ProblemTests
{
    /// <summary>
    /// Counts the journal entries for one server and one problem id; it is used as the condition
    /// inside Until.
    /// </summary>
    static async Task<int> Count(HttpClient client, Guid server, Guid problem) =>
        (await Journal(client, new { Servers = new[] { server }, ProblemId = problem })).Count;

    /// <summary>
    /// Pushes every 300 ms until the given seconds have passed. The only condition is the clock, so
    /// with 2 seconds about seven pushes go out, and Until's 30-second limit is never reached.
    /// </summary>
    static Task PushFor(HttpClient client, object push, double seconds)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        return Until(() => Task.FromResult(DateTime.Now > end), client, push);
    }

    [Fact]
    public async Task ComputerAndCameraProblemsAreFoundAndReleased()
    {
        using var host = new MiroNexHost();
        var client = host.Client();
        Guid server = Guid.NewGuid(), camera = Guid.NewGuid();
        await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(Guid.NewGuid(), (server, "srv", "10.5.0.1", new[] { camera }))));
        var failing = Push(server, new() { [camera] = "Error" });
        var working = Push(server, new() { [camera] = "Ok" });

        // A camera error is journaled once while it lasts, and again once it has been released.
        await Until(async () => await Count(client, server, ProblemIdentifiers.MainVideoErrorId) == 1, client, failing);
        // About seven more failing pushes over two seconds must not add a second entry: an error
        // that is still going on is journaled only once.
        await PushFor(client, failing, 2);
        Assert.Equal(1, await Count(client, server, ProblemIdentifiers.MainVideoErrorId));
        // Two seconds of Ok pushes release the error, so the next failing pushes journal it again
        // and the count becomes two.
        await PushFor(client, working, 2);
        await Until(async () => await Count(client, server, ProblemIdentifiers.MainVideoErrorId) == 2, client, failing);

        // Likewise a computer that stops pushing, then pushes again and stops again.
        Assert.Equal(0, await Count(client, server, ProblemIdentifiers.ComputerNotResponsingId));
        // No push is sent here. Once the two-second silence set in the host's static constructor
        // has passed, the computer is journaled as not responding.
        await Until(async () => await Count(client, server, ProblemIdentifiers.ComputerNotResponsingId) == 1);
        // One push releases the problem, and the silence that follows journals a second entry.
        await SendPush(client, working);
        await Until(async () => await Count(client, server, ProblemIdentifiers.ComputerNotResponsingId) == 2);
    }

    [Fact]
    public async Task JournalIsLocalizedNewestFirstAndFilteredByServerCameraProblemDayCountAndIndex()
    {
        using var host = new MiroNexHost();
        var client = host.Client();
        Guid pushing = Guid.NewGuid(), silent = Guid.NewGuid(), camera = Guid.NewGuid();
        await client.PostAsync("/api/SaveMonitoringServers",
            Json(Structure(Guid.NewGuid(), (pushing, "pushing", "10.6.0.1", new[] { camera }), (silent, "silent", "10.6.0.2", new Guid[0]))));
        // The silent server never pushes and is journaled first; the other's camera lacks its
        // alternative stream.
        var push = Push(pushing, new() { [camera] = "ErrorAlt" });
        // Until keeps pushing while it waits, so the pushing server never goes silent and only the
        // other server gets ComputerNotResponsing.
        await Until(async () => await Count(client, pushing, ProblemIdentifiers.AltVideoErrorId) == 1, client, push);
        await Until(async () => await Count(client, silent, ProblemIdentifiers.ComputerNotResponsingId) == 1, client, push);
        // A last push just before the reads keeps the pushing server from reaching two seconds of
        // silence while the checks below run.
        await SendPush(client, push);

        var both = new[] { pushing, silent };
        // The English locale gives English messages, and the newest entry comes first.
        var all = await Journal(client, new { Servers = both, LanguageLocale = "en" });
        Assert.Equal(2, all.Count);
        Assert.True((long)all[0]!["Index"]! > (long)all[1]!["Index"]!);
        // The message ends in a tab. The camera is named with its structure name and with the
        // address that Structure builds: the server ip followed by the camera's one-based number.
        Assert.Equal("No alternative video from camera cam1 (10.6.0.11) on server pushing\t", (string)all[0]!["LocalizedMessage"]!);
        Assert.Equal("Computer silent (10.6.0.2) is not responding\t", (string)all[1]!["LocalizedMessage"]!);
        // For these entries ServerNameAndAddress holds only the server name.
        Assert.Equal("silent", (string)all[1]!["ServerNameAndAddress"]!);

        // A camera filter with no Servers still finds only the pushing server's entry.
        Assert.Equal("pushing", (string)(await Journal(client, new { Cameras = new[] { camera } })).Single()!["ServerNameAndAddress"]!);
        Assert.Equal("silent", (string)(await Journal(client, new { Servers = both, ProblemId = ProblemIdentifiers.ComputerNotResponsingId })).Single()!["ServerNameAndAddress"]!);
        // Count = 1 keeps only the newest entry.
        Assert.Equal("pushing", (string)(await Journal(client, new { Servers = both, Count = 1 })).Single()!["ServerNameAndAddress"]!);
        // LastIndex set to the newest entry's Index returns the older entries, which here is only
        // the silent server's.
        Assert.Equal("silent", (string)(await Journal(client, new { Servers = both, LastIndex = (long)all[0]!["Index"]! })).Single()!["ServerNameAndAddress"]!);

        var today = DateTime.Now;
        // The anonymous type takes the property names Day, Month and Year from today, and both
        // entries fall on today.
        Assert.Equal(2, (await Journal(client, new { Servers = both, today.Day, today.Month, today.Year })).Count);
        var yesterday = today.AddDays(-1);
        Assert.Empty(await Journal(client, new { Servers = both, yesterday.Day, yesterday.Month, yesterday.Year }));
    }

    [Fact]
    public async Task EachTrueArchiveFlagRaisesItsOwnProblem()
    {
        using var host = new MiroNexHost();
        var client = host.Client();
        var server = Guid.NewGuid();
        await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(Guid.NewGuid(), (server, "archive", "10.7.0.1", new Guid[0]))));

        // ErrorAllDrives is false and raises nothing, so the two true flags give exactly two
        // entries, one for each problem id.
        var push = Push(server, archiveErrors: new { ErrorDb = true, ErrorAllDrives = false, BadSmartStatus = true });
        await Until(async () => (await Journal(client, new { Servers = new[] { server } })).Count == 2, client, push);
        Assert.Equal(1, await Count(client, server, ProblemIdentifiers.ArchiveDbIsBrokenId));
        Assert.Equal(1, await Count(client, server, ProblemIdentifiers.BadDriveSmartStatus));
        Assert.Equal("Archive database error on server archive\t",
            (string)(await Journal(client, new { Servers = new[] { server }, ProblemId = ProblemIdentifiers.ArchiveDbIsBrokenId })).Single()!["LocalizedMessage"]!);
    }

    /// <summary>
    /// IsAny is true only when some flag is explicitly true; null and false both count as unset.
    /// Each true row sets one of the five constructor positions.
    /// </summary>
    [Theory]
    [InlineData(null, null, null, null, null, false)]
    [InlineData(false, false, false, false, false, false)]
    [InlineData(true, null, null, null, null, true)]
    [InlineData(null, true, null, null, null, true)]
    [InlineData(null, null, true, null, null, true)]
    [InlineData(null, null, null, true, null, true)]
    [InlineData(null, null, null, null, true, true)]
    public void ArchiveErrorsCountOnlyExplicitTrueFlags(bool? db, bool? frameSaving, bool? allDrives, bool? shrinked, bool? smart, bool isAny) =>
        Assert.Equal(isAny, new ArchiveErrors(db, frameSaving, allDrives, shrinked, smart).IsAny);

    [Fact]
    public async Task NewProblemIsMailedToTheConfiguredSmtpServer()
    {
        // The SMTP server listens on a random local port and is disposed when the test ends.
        using var smtp = Configuration.Configure().WithRandomPort().Build();
        using var host = new MiroNexHost();
        var client = host.Client();
        // The settings are posted in the DTO form. The recipient list puts a malformed entry
        // before a valid one, and the valid one must still get the mail.
        await client.PostAsync($"/api/emailsettings?{Root}", Json(new
        {
            // A malformed entry in the list keeps the mail from none of the others.
            SmtpAuthorizationType = 2, AddressFrom = "mironex@mironex.test", AddressTo = "ops, ops@mironex.test",
            SmtpServerAddress = "127.0.0.1", SmtpServerPort = smtp.Configuration.Port, MailLocale = "en", SendServerErrors = true
        }));
        var server = Guid.NewGuid();
        await client.PostAsync("/api/SaveMonitoringServers", Json(Structure(Guid.NewGuid(), (server, "mailed", "10.8.0.1", new Guid[0]))));
        // One push and then silence, so the not-responding problem is raised for this server and
        // mailed.
        await SendPush(client, Push(server));

        // Mail is picked out by this server's name, because detectors of earlier hosts may also
        // send mail.
        await Until(async () => smtp.ReceivedEmail.Any(m => m.Data.Contains("mailed")));
        var mail = smtp.ReceivedEmail.Single(m => m.Data.Contains("mailed"));
        Assert.Equal("Computer is not responding", mail.Subject);
        // Only the valid recipient is left on the mail.
        Assert.Equal("ops@mironex.test", mail.ToAddresses.Single().Address);
        Assert.Equal("mironex@mironex.test", mail.FromAddress.Address);
        // Line endings are normalized before the check. The body has a server line, then the
        // localized message.
        Assert.Contains("Server mailed (10.8.0.1)\nComputer mailed (10.8.0.1) is not responding", mail.MessageParts[0].BodyData.ReplaceLineEndings("\n"));
    }
}
