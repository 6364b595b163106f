using System;
using System.Threading.Tasks;
using Xunit;

// Part 319: Branch Division Item (Linking 1532; pridaTia.BranchDivisionItem, built over 053's copy; its search and Add
// are tested in Part053a and Part273): what this version adds, the access check, sends a user without the screen's
// right back to the menu.
public class Part319Tests
{
    [Fact]
    public async Task AUserWithoutTheRightIsSentBackToTheMenu()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "u319" + id.Substring(7);
        Db.Positional("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 2, 1, 0)", new object[] { id, "319 User " + id, login });
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("Menu.aspx");
        await browser.Open("BranchDivisionitem.aspx");
        Assert.Equal("/Menu.aspx", browser.Url.AbsolutePath);
    }
}
