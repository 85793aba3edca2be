/*
 * Covers start-up: the page at the root with unknown paths redirected to it, the first root login
 * with an empty password and its replacement through SetAuth, and a login file that cannot be
 * parsed.
 */
using System.Net;
using Xunit;

namespace MiroNex.Tests;

public class StartTests
{
    [Fact]
    public async Task RootServesThePageAndUnknownPathsRedirectToIt()
    {
        using var host = new MiroNexHost();
        var client = host.Client();

        var page = await client.GetAsync("/");
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("MiroNex", await page.Content.ReadAsStringAsync());

        // The client does not follow redirects, so the 302 status and its Location header can be
        // checked.
        var unknown = await client.GetAsync("/no/such/page");
        Assert.Equal(HttpStatusCode.Redirect, unknown.StatusCode);
        Assert.Equal("/index.html", unknown.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task NewInstallLetsRootInWithEmptyPasswordUntilSetAuthChangesTheLogin()
    {
        using var host = new MiroNexHost();
        var client = host.Client();

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/CheckAuthInfo?{MiroNexHost.Root}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"/api/CheckAuthInfo?login=root&pass={MiroNexHost.Sha1("x")}")).StatusCode);

        // SetAuth takes newPass as plain text, while CheckAuthInfo takes the lowercase SHA-1 hex
        // of the password.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/SetAuth?{MiroNexHost.Root}&newLogin=admin&newPass=secret")).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/CheckAuthInfo?login=admin&pass={MiroNexHost.Sha1("secret")}")).StatusCode);
        // Once the login has been changed, the old root login is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"/api/CheckAuthInfo?{MiroNexHost.Root}")).StatusCode);
    }

    [Fact]
    public async Task AnUnreadableLoginFileLetsNobodyInAndIsKept()
    {
        using var host = new MiroNexHost();
        // JSON cut off in the middle of a value, written after the host has started.
        const string cutOff = "{\"UserName\":\"admin\",\"PassHash\":\"3c";
        File.WriteAllText(MonitoringGlobals.AuthFile, cutOff);

        Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client().GetAsync($"/api/CheckAuthInfo?{MiroNexHost.Root}")).StatusCode);
        // The unreadable file is left exactly as it was.
        Assert.Equal(cutOff, File.ReadAllText(MonitoringGlobals.AuthFile));
    }
}
