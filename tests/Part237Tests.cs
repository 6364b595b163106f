using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

// Part 237: the application class (ASP.global_asax, which web/Global.asax inherits): a screen asked for directly (no
// referring page of this site) is sent to the login entry; pages reached within the site carry its security headers.
public class Part237Tests
{
    [Fact]
    public async Task AScreenTypedInIsSentToTheLoginEntry()
    {
        using var http = new HttpClient();
        var response = await http.GetAsync(new System.Uri(Browser.Site, "Menu.aspx"));
        Assert.EndsWith("/DynamicLogin.html", response.RequestMessage.RequestUri.AbsolutePath);
        using var request = new HttpRequestMessage(HttpMethod.Get, new System.Uri(Browser.Site, "Login.aspx"));
        request.Headers.Referrer = Browser.Site;
        var page = await http.SendAsync(request);
        Assert.Equal("SAMEORIGIN", string.Join(",", page.Headers.GetValues("X-Frame-Options")));
        Assert.Equal("nosniff", string.Join(",", page.Headers.GetValues("X-Content-Type-Options")));
    }

    [Fact]
    public async Task AScreenTypedInIsNotRun()
    {
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var page = await (await http.GetAsync(new System.Uri(Browser.Site, "Login.aspx"))).Content.ReadAsStringAsync();
        Assert.DoesNotContain("<form", page);
    }
}
