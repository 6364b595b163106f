using System;
using System.Threading.Tasks;
using Xunit;

// Part 322: Supplier Link (Linking 1108; pridaTia.SupplierLink, built over 010's copy; its search, export and the
// code's popup are tested in Part010 and Part219): what this version adds, the access check, sends a user without
// the screen's right back to the menu.
public class Part322Tests
{
    [Fact]
    public async Task AUserWithoutTheRightIsSentBackToTheMenu()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "u322" + id.Substring(7);
        Db.Positional("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 2, 1, 0)", new object[] { id, "322 User " + id, login });
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("Menu.aspx");
        await browser.Open("SupplierLink.aspx");
        Assert.Equal("/Menu.aspx", browser.Url.AbsolutePath);
    }
}
