using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Part 027: Unlinked Dump Reports' access check. A user whose right to the screen is taken away while the page is open
// and who then clicks Export is sent to the menu, and no export runs.
public class Part027aTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task AUserWhoseRightWasTakenAwayExportsNothing()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "u027a" + id.Substring(9);
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 2, 1, 0)", id, login);
        Sql("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1270.000, @p0, 0)", id);

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("DumpUnlinkedReports.aspx");
        Assert.EndsWith("/DumpUnlinkedReports.aspx", browser.Url.AbsolutePath);
        await browser.Post("btSearch", ("rblDumpReport", "1"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));

        Sql("DELETE FROM ControlAccessRights WHERE ControlId = 1270.000 AND UserId = @p0", id);
        await browser.Post("btnExcel", ("rblDumpReport", "1"), ("cmbFormat", "CSV"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.Empty(Directory.GetFiles(Browser.SiteFolder(), login + "_Unlinked*"));
    }
}
