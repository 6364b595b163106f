/*
 * Adds a salesman through the User Details page and reads the result back from UserMaster,
 * OrganizationTree, UserReportingArea and UserAreaMapping. OpenWithAreaAndParent writes an area
 * and a parent user, reaches the page through the menu and sets the user type first. Each test
 * then posts btnUpdate with or without a parent. The returned browser belongs to the caller, which
 * disposes it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 180: User Details (pridaTia.UserDetails, Administration 9466, in add mode: UserDetails.aspx?id=), the fuller copy of
// 046's page: a salesman is saved with its area, its reporting area and its parent in the organisation tree.
public class Part180Tests
{
    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<(Browser, string area, string parent)> OpenWithAreaAndParent()
    {
        // The parent's id is drawn from a narrower range, at most nine digits before padding; its
        // login takes the id's last seven characters.
        string area = NewId(), parent = Random.Shared.Next(1000000, 1000000000).ToString().PadLeft(15, '0');
        Scalar("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1);" +
            " INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p2, @p3, @p4, 1, 1)", area, "P180 Area " + area, parent, "P180 Parent " + area, "p180p" + parent[^7..]);
        var browser = await Browser.AdminOnMenu();
        // Opens menu group 60 and then tile 9466, whose reply must carry the script that goes to
        // the add page.
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('UserDetails.aspx?id=')", await browser.Post("Btn-9466.000"));
        await browser.Open("UserDetails.aspx?id=");
        // The type first: its change clears the parent.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUserType"), ("ddlUserType", "1"));
        return (browser, area, parent);
    }

    [Fact]
    public async Task SalesmanIsSavedUnderItsParentWithItsReportingArea()
    {
        var (browser, area, parent) = await OpenWithAreaAndParent();
        using var _ = browser;
        // The login uses the area id's last seven characters, unlike the parent's p180p login.
        string login = "p180" + area[^7..];
        await browser.Post("btnUpdate", ("txtName", "P180 User"), ("txtLogin", login), ("txtERPCode", "E180"), ("ddlUserType", "1"), ("txtAreaID", area), ("txtAreaName", "P180 Area " + area),
            ("txtRptAreaId", area), ("txtReportingArea", "P180 Area " + area), ("txtParent", "P180 Parent " + area), ("txtUserID", parent));
        // The new user is found by every value posted, so each of those values must have been
        // saved.
        var id = (string)Scalar("SELECT Id FROM UserMaster WHERE Login = @p0 AND Name = 'P180 User' AND ERPCode = 'E180' AND AreaId = @p1 AND Type = 1", login, area);
        Assert.Equal(parent, Scalar("SELECT ParentId FROM OrganizationTree WHERE UserId = @p0", id));
        Assert.Equal(area, Scalar("SELECT AreaId FROM UserReportingArea WHERE UserId = @p0", id));
        // The area is mapped to the user exactly once.
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", id, area)));

        // Reopened from User Master's link, the edit loads the parent and saves a second time
        Scalar("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", parent);
        await browser.Open("UserMaster.aspx");
        var found = await browser.Post("btnGo", ("txtName", "P180 User"));
        // Takes the postback target of the link showing P180 User in the grid row that also shows
        // this login.
        var link = Regex.Match(found, "href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;[^>]*>P180 User[^<]*<(?:(?!</tr>).)*>" + login + "<", RegexOptions.Singleline).Groups[1].Value;
        Assert.Contains("UserDetails.aspx?id=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("txtName", "P180 User")));
        await browser.Open("UserDetails.aspx?id=" + id);
        // Only the ERP code is posted; the other fields come from the loaded page, so no required
        // field may be reported empty.
        Assert.DoesNotContain("should not be empty", await browser.Post("btnUpdate", ("txtERPCode", "E180b")));
        Assert.Equal("E180b", Scalar("SELECT ERPCode FROM UserMaster WHERE Id = @p0", id));
        // The parent loaded with the page is saved again unchanged.
        Assert.Equal(parent, Scalar("SELECT ParentId FROM OrganizationTree WHERE UserId = @p0", id));
    }

    [Fact]
    public async Task SalesmanWithoutParentIsRefused()
    {
        var (browser, area, _) = await OpenWithAreaAndParent();
        using var __ = browser;
        string login = "p180n" + area[^7..];
        // \s+ allows any whitespace or line break between Parent and should.
        Assert.Matches(@"value of Parent\s+should not be empty", await browser.Post("btnUpdate", ("txtName", "P180 User"), ("txtLogin", login), ("ddlUserType", "1"), ("txtAreaID", area), ("txtAreaName", "P180 Area " + area)));
        // Nothing was saved under the login.
        Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UserMaster WHERE Login = @p0", login)));
    }
}
