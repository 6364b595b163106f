using System;
using System.Threading.Tasks;
using Xunit;

// Part 309: Dashboard Graph Tabs (Dashboards 4231, pridaTia.DashboardGraphTabs): a user whose right to the screen is
// taken away while it is open is sent to the menu, and the tabs keep their sequence.
public class Part309Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task AUserWhoseRightWasTakenAwaySavesNoSequence()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "u309" + id.Substring(9), tab = "P309 Tab " + id;
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 2, 1, 0)", id, login);
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (4231.000, @p0, 0)", id);
        Run("INSERT INTO DashboardGraphTabs (TabName, TabSequence) VALUES (@p0, 9309)", tab);

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("DashboardGraphTabs.aspx");
        Assert.Contains(tab + "</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "btnChangeSequence")));

        Run("DELETE FROM ControlAccessRights WHERE ControlId = 4231.000 AND UserId = @p0", id);
        await browser.Post("btnSaveSeq");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.Equal(9309, Convert.ToInt32(Run("SELECT TabSequence FROM DashboardGraphTabs WHERE TabName = @p0", tab)));
    }
}
