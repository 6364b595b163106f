/*
 * Exercises two menu screens end to end. Each test seeds its own rows under a random tag, opens
 * the screen as the admin or as a user it makes, and posts the form fields a button would send. It
 * then checks the returned HTML, the exported files or the database. The claims test also writes a
 * user file under the directory named by PROCLAIMZ_DATA before signing in, so the sign-on the page
 * performs finds an account for the user's mail.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 117's screens, each opened from the menu: Outlet Type (Masters, 3170) and ProClaimz Reports (Reports, 3173; 189's
// Proclaimz_Reports, the fuller copy of 117's ProClaimzReports). The outlet types are SubGroupMaster rows of group
// OUTLETTYPE, which the test writes to the database stand-in; the claims service's single sign-on user is a file that the
// test writes to its stand-in (stubs/proclaimz), as ControlAccessRights would create it there.
public class Part117Tests
{
    /// <summary>
    /// Left-pads a random positive integer with zeros to 15 characters, e.g. 1234567 becomes
    /// 000000001234567; the floor of 1000000 keeps at least seven real digits.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Hands the menu group id, the screen's control id and the page to the shared admin helper.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    [Fact]
    public async Task OutletTypeFindsTheTypeAndOpensItForEditing()
    {
        string tag = "117T" + Random.Shared.Next(1000000, 9999999), id = Id15();
        // Both rows share the alias, but only the first is in group OUTLETTYPE, so the ITEMTYPE
        // row staying off the page shows the search keeps to its group.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OUTLETTYPE', @p1, @p2), (@p3, 'ITEMTYPE', @p4, @p2)",
            id, tag + " Bar", tag + "B", Id15(), tag + " Can");
        using var browser = await Screen("10.000", "3170.000", "OutletType.aspx");
        // An empty name with the alias searches by alias alone.
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", tag + "B"));
        Assert.Contains(">" + tag + " Bar</a>", page);
        Assert.DoesNotContain(tag + " Can", page);
        // Captures the postback target of the name's link from the HTML-encoded script (quotes
        // arrive as &#39;), so the click can be replayed by posting it as __EVENTTARGET.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        // Opening a row for editing answers with the shared edit page, carrying the group and the
        // row's id.
        Assert.Contains("AddNew.aspx?Group=OUTLETTYPE&ID=" + id, page);
    }

    [Fact]
    public async Task OutletTypeExportsTheTypesFoundToExcelAndText()
    {
        string tag = "117E" + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OUTLETTYPE', @p1, @p2)", Id15(), tag + " Kiosk", tag + "K");
        using var browser = await Screen("10.000", "3170.000", "OutletType.aspx");
        await browser.Post("btnSearch", ("txtName", tag), ("txtAlias", ""));
        // Export answers with a script that opens the generated workbook; the regex captures its
        // path, which contains _OutletTypeMaster_, for download.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_OutletTypeMaster_[^']*)'").Groups[1].Value;
        Assert.Contains(tag + " Kiosk", Browser.SheetText(await browser.Download(file)));
        // The text export comes back as the response body itself, not through a window.
        var text = Encoding.UTF8.GetString(await browser.PostForFile("Text"));
        Assert.Contains("Outlet Type", text);
        Assert.Contains(tag + " Kiosk", text);
    }

    [Fact]
    public async Task ProClaimzReportsSignsTheUserInAndOpensTheServiceWithTheToken()
    {
        string tag = "117p" + Random.Shared.Next(1000000, 9999999), id = Id15(), mail = tag + "@example.com";
        // Rights for the Reports group (35) and the screen (3173) let this user reach the report
        // from the menu.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, EmailId, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 0, @p2, 1, 0);" +
            " INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (35.000, @p0, 0), (3173.000, @p0, 0)", id, tag, mail);
        var users = System.IO.Path.Combine(Environment.GetEnvironmentVariable("PROCLAIMZ_DATA"), "users");
        System.IO.Directory.CreateDirectory(users);
        // The file is named by the user's mail and holds that mail and password, the account the
        // page signs in with.
        System.IO.File.WriteAllText(System.IO.Path.Combine(users, mail + ".json"), $"{{\"LoginEmailId\":\"{mail}\",\"Password\":\"{Db.Pw}\"}}");
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", tag), ("txtPassword", "pw"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        // The screen's button only returns a navigation script, so the test opens the page itself
        // next.
        Assert.Contains("go('Proclaimz_Reports.aspx')", await browser.Post("Btn-3173.000"));
        await browser.Open("Proclaimz_Reports.aspx");
        // The opened address must carry a lowercase hex ProclaimToken in its query string.
        var url = Regex.Match(await browser.Post("ProclaimReportsId"), "window.open\\('([^']*\\?ProclaimToken=[0-9a-f]+)'\\)").Groups[1].Value;
        Assert.Contains("Signed in as " + mail, await browser.Open(url));
    }

    [Fact]
    public async Task ProClaimzReportsAsksForTheMailOfAUserWithout()
    {
        // The admin is opened here, and the page stops at a prompt for the mail instead of opening
        // the service.
        using var browser = await Screen("35.000", "3173.000", "Proclaimz_Reports.aspx");
        Assert.Contains("Please enter Email Id.", browser.Html);
    }
}
