using System;
using System.Text.RegularExpressions;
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

    [Fact]
    public async Task RefreshAfterANewSearchWithFewerPagesShowsTheLastPageLeft()
    {
        string Id() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        string branch = Id(), first = Id(), second = Id(), area = Id(), tag = "P319 " + branch.Substring(7);
        // The branch of a user in an area of the admin's, so that it is in the admin's branch list.
        Db.Positional("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p1), (@p2, 'DIVISION', @p3, @p3), (@p4, 'DIVISION', @p5, @p5);" +
            " INSERT INTO UserMaster (Id, Name, Type, BranchId, AreaId, IsActive) VALUES (@p6, @p7, 1, @p0, @p8, 1);" +
            " INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p8, @p8, @p8); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p8)",
            new object[] { branch, tag + " Branch", first, tag + " First", second, tag + " Second", Id(), tag + " User", area });
        // 41 items, three pages of the user's RowCount (Settings' ROWCOUNT, 20): 25 in the first division, 16 in the second.
        for (int i = 0; i < 41; i++)
            Db.Positional("INSERT INTO PItem (ItemId, Item, ItemAlias, DivisionId) VALUES (@p0, @p1, 'SKU', @p2); INSERT INTO BranchDivisionItem (BranchId, DivisionId, ItemId) VALUES (@p3, @p2, @p0)",
                new object[] { Id(), tag + " Item " + i, i < 25 ? first : second, branch });
        try
        {
            using var browser = await Browser.AdminOnScreen("20.000", "1532.000", "BranchDivisionitem.aspx");
            await browser.Post("btSearch", ("cmbBranch", branch));
            // The third page, as its link in the navigator posts it; then the first division's 25 items, two pages.
            await browser.Post("PAGE_2", ("cmbBranch", branch), ("__EVENTTARGET", "DataGridNavigator1"), ("__EVENTARGUMENT", "PAGE_2"));
            await browser.Post("btSearch", ("cmbBranch", branch), ("cmbDivision", first));
            var page = await browser.Post("btnSelectedRecord", ("cmbBranch", branch), ("cmbDivision", first));
            Assert.Equal(5, Regex.Matches(page, "<td>" + tag + " First</td>").Count);
        }
        finally
        {
            Db.Positional("DELETE FROM UserAreaMapping WHERE UserId = '000000000000001' AND UserAreaId = @p0", new object[] { area });
        }
    }
}
