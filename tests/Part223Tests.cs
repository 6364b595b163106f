using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 223: User Master (Administration 4172: the users below the login, found by a part of the name, a branch, a parent
// and a type through prFetchUserMaster; a user's name opens User Details on it). The users are made here, under the admin.
public class Part223Tests
{
    const string Admin = "000000000000001";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string User(string name, string branch, bool active)
    {
        string id = Id15();
        Sql("INSERT INTO UserMaster (Id, Name, Login, Type, BranchId, IsActive) VALUES (@p0, @p1, @p1, 1, @p2, @p3);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p4)", id, name, branch, active, Admin);
        return id;
    }

    [Fact]
    public async Task UsersAreFoundByNameAndBranch()
    {
        string tag = Random.Shared.Next(1000000, 9999999).ToString(), north = Id15(), south = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRANCH', @p2), (@p1, 'BRANCH', @p3)", north, south, "223 North " + tag, "223 South " + tag);
        string anil = User("223 Anil " + tag, north, true), bina = User("223 Bina " + tag, south, false);

        using var browser = await Browser.AdminOnScreen("60.000", "4172.000", "UserMaster.aspx");
        Assert.Contains(">223 North " + tag + "</option>", browser.Html);
        var both = await browser.Post("btnGo", ("txtName", tag));
        Assert.Contains("223 Anil " + tag + "<", both);
        Assert.Contains("223 Bina " + tag + " (CLOSED)<", both);

        browser.Back(browser.Url, browser.Html + "<input type=\"hidden\" name=\"ddlBranch\" value=\"" + north + "\">");
        var one = await browser.Post("btnGo", ("txtName", tag));
        Assert.Contains("223 Anil " + tag + "<", one);
        Assert.DoesNotContain("223 Bina " + tag, one);

        var link = Regex.Match(one, "href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;[^>]*>223 Anil").Groups[1].Value;
        Assert.Contains("UserDetails.aspx?id=" + anil, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("txtName", tag)));
    }

    // The last of three pages of one search, then a search of two pages: Refresh shows the new search's first page.
    [Fact]
    public async Task RefreshAfterASmallerSearchStaysWithinItsPages()
    {
        string tag = Random.Shared.Next(1000000, 9999999).ToString();
        for (int i = 0; i < 45; i++)
            User($"223 {(i < 25 ? "B" : "A")}{tag} {i:00}", "", true);

        using var browser = await Browser.AdminOnScreen("60.000", "4172.000", "UserMaster.aspx");
        await browser.Post("btnGo", ("txtName", tag));
        Assert.Contains($"223 B{tag} 24<", await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "LAST"), ("txtName", tag)));
        await browser.Post("btnGo", ("txtName", "B" + tag));
        Assert.Contains($"223 B{tag} 00<", await browser.Post("btnSelectedRecord", ("txtName", "B" + tag)));
    }

    // The last of three pages of one search, then a third of its users renamed: Refresh shows the last of two pages.
    [Fact]
    public async Task RefreshAfterTheResultsShrinkStaysWithinTheirPages()
    {
        string tag = Random.Shared.Next(1000000, 9999999).ToString();
        for (int i = 0; i < 45; i++)
            User($"223 C{tag} {i:00}", "", true);

        using var browser = await Browser.AdminOnScreen("60.000", "4172.000", "UserMaster.aspx");
        await browser.Post("btnGo", ("txtName", tag));
        Assert.Contains($"223 C{tag} 44<", await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "LAST"), ("txtName", tag)));
        Sql("UPDATE UserMaster SET Name = '223 Renamed' WHERE Name LIKE @p0 AND Name >= @p1", $"223 C{tag} %", $"223 C{tag} 30");
        Assert.Contains($"223 C{tag} 29<", await browser.Post("btnSelectedRecord", ("txtName", tag)));
    }
}
