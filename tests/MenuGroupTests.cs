using System.Threading.Tasks;
using Xunit;

// The menu's groups (Database/Data/ControlMaster.sql): a group's tile on Menu opens SubMenu on that group.
public class MenuGroupTests
{
    [Fact]
    public async Task GroupTileOpensItsSubMenu()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        Assert.Contains("title=\"Reports\"", await browser.Open("Menu.aspx"));
        await browser.Post("MenuBtn-35.000");
        Assert.EndsWith("/SubMenu.aspx", browser.Url.AbsolutePath);
        Assert.Equal("MenuId=35&Menu=Reports&MainMenuId=1", browser.Url.Query.TrimStart('?'));
        Assert.Contains(">Reports</a>", browser.Html);
    }
}
