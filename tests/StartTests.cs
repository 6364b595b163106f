/*
 * Checks the root page's login entry, a good and a refused log in, and the menu reached
 * afterwards, all through the Browser helper. AtLoginPage is the shared start: the root page must
 * mention Login.aspx, which is then opened for the test to post to.
 */
using System.Threading.Tasks;
using Xunit;

// The start: the login entry, logging in (the user that Database/Data/UserMaster.sql seeds) and the menu.
public class StartTests
{
    static async Task<Browser> AtLoginPage()
    {
        var browser = new Browser();
        // The root answer is only checked for a mention of Login.aspx; the next line opens that
        // page relative to the browser's current address.
        Assert.Contains("Login.aspx", await browser.Open("/"));
        await browser.Open("Login.aspx");
        return browser;
    }

    [Fact]
    public async Task LoginEntryOpensTheLoginForm()
    {
        using var browser = await AtLoginPage();
        Assert.Contains("name=\"txtUserId\"", browser.Html);
        Assert.Contains("name=\"txtPassword\"", browser.Html);
        Assert.Contains("name=\"btLogin\"", browser.Html);
    }

    [Fact]
    public async Task LoggingInReachesTheMenu()
    {
        using var browser = await AtLoginPage();
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        // Success is judged by the address the browser lands on after the post.
        Assert.EndsWith("/Welcome.aspx", browser.Url.AbsolutePath);
        Assert.Contains("href=\"Menu.aspx\"", browser.Html);
        var menu = await browser.Open("Menu.aspx");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.Contains("title=\"Welcome\"", menu);
        // The tile's click sends the browser on to its screen (CONTROLMASTER.Url).
        Assert.Contains("Welcome.aspx", await browser.Post("MenuBtn-2.000"));
        // The role access file named after user 000000000000001 is fetched over HTTP and must
        // contain a roleaccess element.
        Assert.Contains("<roleaccess", await browser.Open("/treeimgs/000000000000001RoleAccess.XML"));
    }

    [Fact]
    public async Task WrongPasswordIsRefusedWithThePageMessage()
    {
        using var browser = await AtLoginPage();
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "wrong"));
        // A refusal keeps the browser on Login.aspx.
        Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
        Assert.Contains("Invalid User Name,Password OR User is already logged in", browser.Html);
    }
}
