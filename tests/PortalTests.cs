using System.Threading.Tasks;
using Xunit;

// The MVC portal (161_JALTELIO) under /portal: its own log in, Home and Menu.
public class PortalTests
{
    static async Task<Browser> AtPortalLogin()
    {
        var browser = new Browser();
        await browser.Open("/portal/");
        Assert.Contains("name=\"UserName\"", browser.Html);
        return browser;
    }

    [Fact]
    public async Task LoggingInReachesHomeAndMenu()
    {
        using var browser = await AtPortalLogin();
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        Assert.EndsWith("/portal/Home/Index", browser.Url.AbsolutePath);
        Assert.Contains("Welcome Administrator", browser.Html);
        var menu = await browser.Open("/portal/Menu/Menus");
        Assert.Contains("<a href=\"/portal/Home/Index\">Home</a>", menu);
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using var browser = new Browser();  // posted to the action's own route, Account/LogIn, as to the form's
        await browser.PostBody("/portal/Account/LogIn", "application/x-www-form-urlencoded", "UserName=admin&Password=wrong");
        Assert.Contains("Please check your credentials.", browser.Html);
        await browser.Open("/portal/");
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "wrong"));
        Assert.Contains("Please check your credentials.", browser.Html);
        Assert.Contains("name=\"UserName\"", browser.Html);
    }

    [Fact]
    public async Task AccountCodesAskForTheLogInFirst()
    {
        using var browser = new Browser();
        await browser.Open("/portal/Checkbox/getAutoCompleteAccountCode?Prefix=A");
        Assert.Contains("name=\"UserName\"", browser.Html);
    }
}
