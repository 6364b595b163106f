/*
 * Signs in as admin, opens six screens through Browser and checks the HTML they render and the
 * rows they write: Favourite Sequence, Trial, Scheme Upload Date, the Query Executer login, the
 * Area Sequence popup and Generate Order Placed. Each test reaches its page through OpenFromMenu,
 * then seeds what the page reads. Data goes in by rewriting the two XML files in the site's Mailer
 * folder, or by inserting rows through Sql with random ids so that runs don't meet each other's
 * data. Assertions then match the page's markup or read the saved values back with Sql.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 050: Favourite Sequence (Administration), the order of the user's favourite reports: the page lists
// the favourites of the mailer folder's FavouriteReport.xml with their display order, and saving writes
// the list's order into FavouriteReportUsers. No built page makes favourites, so the test writes them into the
// two shipped files as the favourite reports' screen keeps them, and the user's rows to the database stand-in.
public class Part050Tests
{
    /// <summary>
    /// The administrator's 15-digit user id. The favourite rows, the area and scheme data and the
    /// UploadedByUser check are all tied to it.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// A random number from 1000000 to int.MaxValue - 1, since Next's upper bound is exclusive. It
    /// is left unpadded and used as a favourite report id.
    /// </summary>
    static string NewNumber() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Signs in as admin and reaches the page through the given menu group and tile codes, the
    /// start of every test in this class.
    /// </summary>
    static Task<Browser> OpenFromMenu(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    [Fact]
    public async Task FavouriteSequenceSavesTheOrderOfTheList()
    {
        string first = NewNumber(), second = NewNumber();
        // The folder whose FavouriteReport.xml and FavouriteReportUsers.xml the favourites page
        // reads.
        var mailer = Path.Combine(Browser.SiteFolder(), "Mailer");
        using var browser = await OpenFromMenu("60.000", "1500.000", "FavouriteSequenceOrder.aspx");  // opens on the shipped files
        Assert.Contains("id=\"lbFavouriteSequence\"", browser.Html);
        // The files are written after the first render, so only the next Open of the page sees
        // these two favourites.
        File.WriteAllText(Path.Combine(mailer, "FavouriteReport.xml"),
            $"<DocumentElement><FAVOURITEREPORT><Id>{first}</Id><ReportTitle>P050 Sales</ReportTitle></FAVOURITEREPORT>" +
            $"<FAVOURITEREPORT><Id>{second}</Id><ReportTitle>P050 Stock</ReportTitle></FAVOURITEREPORT></DocumentElement>");
        File.WriteAllText(Path.Combine(mailer, "FavouriteReportUsers.xml"),
            $"<DocumentElement><FAVOURITEREPORTUSERS><FavouriteId>{first}</FavouriteId><UserId>{Admin}</UserId><DisplayOrder>1</DisplayOrder></FAVOURITEREPORTUSERS>" +
            $"<FAVOURITEREPORTUSERS><FavouriteId>{second}</FavouriteId><UserId>{Admin}</UserId><DisplayOrder>2</DisplayOrder></FAVOURITEREPORTUSERS></DocumentElement>");
        // The same display orders go into the FavouriteReportUsers table, which Save updates and
        // the asserts read back; @p2 is Admin for both rows.
        Sql("INSERT INTO FavouriteReportUsers (FavouriteId, UserId, DisplayOrder) VALUES (@p0, @p2, 1), (@p1, @p2, 2)", first, second, Admin);

        // Each option reads "title (display order)" and the first one is selected; with orders 1
        // and 2, Sales comes before Stock.
        Assert.Matches($"<option selected=\"selected\" value=\"{first}\">P050 Sales \\(1\\)</option>\\s*<option value=\"{second}\">P050 Stock \\(2\\)</option>", await browser.Open("FavouriteSequenceOrder.aspx"));

        // The second favourite moves up, and Save writes the list's order.
        var page = await browser.Post("btnRowsUP", ("lbFavouriteSequence", second));
        // After the move Stock is first and selected, but each label keeps its old number, (2) and
        // (1), until the order is saved.
        Assert.Matches($"<option selected=\"selected\" value=\"{second}\">P050 Stock \\(2\\)</option>\\s*<option value=\"{first}\">P050 Sales \\(1\\)</option>", page);
        // btAdd saves the list as shown. Stock, now at position one, gets DisplayOrder 1 and Sales
        // gets 2, as the next two reads check.
        await browser.Post("btAdd", ("lbFavouriteSequence", second));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT DisplayOrder FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND UserId = @p1", second, Admin)));
        Assert.Equal(2, Convert.ToInt32(Sql("SELECT DisplayOrder FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND UserId = @p1", first, Admin)));
    }

    [Fact]
    public async Task FavouriteSequenceListsTheFavouritesInTheirDisplayOrder()
    {
        // The file keeps the second favourite first; the list shows them by their display order.
        string first = NewNumber(), second = NewNumber();
        var mailer = Path.Combine(Browser.SiteFolder(), "Mailer");
        using var browser = await OpenFromMenu("60.000", "1500.000", "FavouriteSequenceOrder.aspx");
        File.WriteAllText(Path.Combine(mailer, "FavouriteReport.xml"),
            $"<DocumentElement><FAVOURITEREPORT><Id>{second}</Id><ReportTitle>P050 Stock</ReportTitle></FAVOURITEREPORT>" +
            $"<FAVOURITEREPORT><Id>{first}</Id><ReportTitle>P050 Sales</ReportTitle></FAVOURITEREPORT></DocumentElement>");
        File.WriteAllText(Path.Combine(mailer, "FavouriteReportUsers.xml"),
            $"<DocumentElement><FAVOURITEREPORTUSERS><FavouriteId>{second}</FavouriteId><UserId>{Admin}</UserId><DisplayOrder>2</DisplayOrder></FAVOURITEREPORTUSERS>" +
            $"<FAVOURITEREPORTUSERS><FavouriteId>{first}</FavouriteId><UserId>{Admin}</UserId><DisplayOrder>1</DisplayOrder></FAVOURITEREPORTUSERS></DocumentElement>");

        // Sales, with order 1, comes first and is selected even though it is second in both files.
        Assert.Matches($"<option selected=\"selected\" value=\"{first}\">P050 Sales \\(1\\)</option>\\s*<option value=\"{second}\">P050 Stock \\(2\\)</option>", await browser.Open("FavouriteSequenceOrder.aspx"));
    }

    [Fact]
    public async Task FavouriteSequenceListsAFavouriteThatNoUserHasYet()
    {
        // The second favourite has no row in FavouriteReportUsers.xml: it is listed, without a display order.
        string first = NewNumber(), second = NewNumber();
        var mailer = Path.Combine(Browser.SiteFolder(), "Mailer");
        using var browser = await OpenFromMenu("60.000", "1500.000", "FavouriteSequenceOrder.aspx");
        File.WriteAllText(Path.Combine(mailer, "FavouriteReport.xml"),
            $"<DocumentElement><FAVOURITEREPORT><Id>{first}</Id><ReportTitle>P050 Sales</ReportTitle></FAVOURITEREPORT>" +
            $"<FAVOURITEREPORT><Id>{second}</Id><ReportTitle>P050 Stock</ReportTitle></FAVOURITEREPORT></DocumentElement>");
        File.WriteAllText(Path.Combine(mailer, "FavouriteReportUsers.xml"),
            $"<DocumentElement><FAVOURITEREPORTUSERS><FavouriteId>{first}</FavouriteId><UserId>{Admin}</UserId><DisplayOrder>1</DisplayOrder></FAVOURITEREPORTUSERS></DocumentElement>");

        var page = await browser.Open("FavouriteSequenceOrder.aspx");
        Assert.Contains($"value=\"{first}\">P050 Sales (1)</option>", page);
        // A favourite without a user row is labelled with the bare title and no number in
        // parentheses.
        Assert.Contains($"value=\"{second}\">P050 Stock</option>", page);
    }

    [Fact]
    public async Task TriggerTrialTellsWhichButtonWasClicked()
    {
        // On load, uiTime shows a time starting with a digit. Each button then replaces it with a
        // label naming the button that posted back.
        using var browser = await OpenFromMenu("60.000", "1501.000", "Trial.aspx");
        Assert.Matches("<span id=\"uiTime\">\\d", browser.Html);
        Assert.Contains("<span id=\"uiTime\">Postback click @ ", await browser.Post("uiPostback"));
        Assert.Contains("<span id=\"uiTime\">Internal @ ", await browser.Post("uiInternalButton"));
    }

    // Scheme Upload Date: a region of the admin's, one area under it, and an uploaded scheme of this month there.
    static (string Region, string Spr, int Scheme) MakeScheme()
    {
        // Region and area ids are random numbers padded to 15 digits, like the other ids.
        string region = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), area = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        int scheme = Random.Shared.Next(1000000, int.MaxValue);
        var spr = "P050 SPR " + scheme;
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, spr + " Area", region, spr + " Region");
        // The area is filed under the region twice: in AreaLevelMaster, and in AreaParentList as
        // the comma-joined chain "region,area".
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, spr + " Area", region + "," + area);
        // The scheme's name is the SPR plus ";Slab 1". SchemeArea is the area id with a trailing
        // comma, and both dates are the first of the current month, making it this month's scheme
        // with UploadFlag 1.
        Sql("INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate, UploadFlag, GroupScheme) VALUES (@p0, @p1, @p2, @p3, @p3, 1, 0)",
            scheme, spr + ";Slab 1", area + ",", new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
        return (region, spr, scheme);
    }

    [Fact]
    public async Task SchemeUploadDateSavesTheDateASchemeWasUploaded()
    {
        var (region, spr, scheme) = MakeScheme();
        using var browser = await OpenFromMenu("45.000", "1502.000", "SchemeUploadDate.aspx");
        Assert.Contains($"<option value=\"{region}\">{spr} Region</option>", browser.Html);

        // btnGetSPR fills the SPR list for the chosen region. The expected option is the scheme
        // name up to the ";".
        var page = await browser.Post("btnGetSPR", ("ddlState", region));
        Assert.Contains($"<option value=\"{spr}\">{spr}</option>", page);
        // btnGo lists that SPR's schemes in the region, each shown by its full name.
        page = await browser.Post("btnGo", ("ddlState", region), ("ddlSPR", spr));
        Assert.Contains($">{spr};Slab 1</span>", page);
        // The date box sits inside a grid row, so its posted name carries a prefix. The regex
        // captures the whole name attribute that ends in txtValidatedOn.
        var box = System.Text.RegularExpressions.Regex.Match(page, "name=\"([^\"]*txtValidatedOn)\"").Groups[1].Value;
        // The date is typed as dd-MMM-yyyy and expected back as 5 March 2024, with the admin
        // recorded as uploader.
        page = await browser.Post("btnUpdate", ("ddlState", region), ("ddlSPR", spr), (box, "05-Mar-2024"));
        Assert.Matches("txtValidatedOn\"[^>]*disabled", page);  // a saved date can't be entered again
        Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(Sql("SELECT UploadedOn FROM SchemeMaster WHERE Id = @p0", scheme)));
        Assert.Equal(Admin, Sql("SELECT UploadedByUser FROM SchemeMaster WHERE Id = @p0", scheme));
    }

    [Fact]
    public async Task SchemeUploadDateAsksForTheSpr()
    {
        using var browser = await OpenFromMenu("45.000", "1502.000", "SchemeUploadDate.aspx");
        // Each button checks its own selection first: with nothing chosen, btnGetSPR asks for the
        // state and btnGo asks for the SPR.
        Assert.Contains("Please select State.", await browser.Post("btnGetSPR"));
        Assert.Contains("Please select SPR.", await browser.Post("btnGo"));
    }

    [Fact]
    public async Task QueryExecuterLoginLetsOnlyTypeZeroUsersOn()
    {
        // A user of type 1 signs in and is turned away; the administrator (type 0) is sent on to the query settings.
        var login = "p050q" + Random.Shared.Next(100000, 999999);
        // An active user of type 1 with LoginStatus 0; its login and name are the same random
        // string.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, LoginStatus, IsActive) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 1, 0, 1)",
            Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login);
        using var browser = await OpenFromMenu("60.000", "1503.000", "QueryExecuterUserLogin.aspx");
        // A wrong password is refused before the user's type is looked at.
        Assert.Contains("Invalid User Name Or Password", await browser.Post("btnLoginTop", ("txtUserName", login), ("txtPassword", "wrong")));
        // With its own password the user is recognised, yet type 1 is turned away.
        Assert.Contains("You Do not have access to this page.", await browser.Post("btnLoginTop", ("txtUserName", login), ("txtPassword", "pw")));
        // 321's QueryExecuterForSettings.aspx.
        Assert.Contains("name=\"txtQuery\"", await browser.Post("btnLoginTop", ("txtUserName", "admin"), ("txtPassword", "admin")));
        // The login moves the browser on, so its final URL is the settings page.
        Assert.EndsWith("/QueryExecuterForSettings.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public async Task QueryExecuterLoginAsksForBoth()
    {
        using var browser = await OpenFromMenu("60.000", "1503.000", "QueryExecuterUserLogin.aspx");
        // Only the user name is posted, so the empty password alone brings up the message.
        Assert.Contains("Please Enter User Name and Password", await browser.Post("btnLoginTop", ("txtUserName", "admin")));
    }

    [Fact]
    public async Task AreaSequenceDetailsHandsTheNewOrderBackToTheList()
    {
        // The popup that 169's AreaSequence opens for an area (that list is not in the build yet): opened as it opens it.
        using var browser = await OpenFromMenu("60.000", "1500.000", "FavouriteSequenceOrder.aspx");
        // DispOrder=3 fills the box, and the area id travels with its space URL-encoded.
        var page = await browser.Open("AreaSequenceDetails.aspx?DispOrder=3&areaId=P050%20A");
        Assert.Contains("value=\"3\"", page);
        // The order is changed from 3 to 1. The reply is script that reloads the opener with the
        // old order, the new order and the area id (its space now a "+"), then closes the popup.
        page = await browser.Post("btnUpdate", ("txtName", "1"));
        Assert.Contains("window.opener.location = 'AreaSequence.aspx?Reload=100&oldDispOrder=3&newDispOrder=1&areaId=P050+A'", page);
        Assert.Contains("self.close()", page);
    }

    [Fact]
    public async Task GenerateOrderPlacedPlacesPartOfAReceivedOrder()
    {
        // A distributor in an area of the admin's, its item linked to a distillery, and an order of 100 received from it.
        string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        // Every id is a random 15-digit string; tag takes the order id's last 7 characters to
        // label all names.
        string area = NewId(), dist = NewId(), distUser = NewId(), distillery = NewId(), distilleryUser = NewId(), item = NewId(), order = NewId();
        var tag = "P050 " + order.Substring(8);
        // The admin is mapped to the area, and the area is entered as its own AreaParentId.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p0)", area, tag + " Area");
        Sql("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@p0, @p1, 1), (@p2, @p3, 1)", distUser, tag + " Dist", distilleryUser, tag + " Distillery");
        Sql("INSERT INTO DistributorMaster (Id, UserId) VALUES (@p0, @p1)", dist, distUser);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        Sql("INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p0, @p1)", distillery, distilleryUser);
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", item, tag + " Item");
        // The link ties the item to the distillery for this distributor; the distillery is then
        // expected in the page's list.
        Sql("INSERT INTO DistributorItemLink (DistributorId, ItemId, DistilleryId) VALUES (@p0, @p1, @p2)", dist, item, distillery);
        Sql("INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate) VALUES (@p0, @p1, @p2)", order, dist, DateTime.Today);
        // The received order, dated today, has one line of 100.
        Sql("INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 100)", order, item);

        using var browser = await OpenFromMenu("45.000", "1504.000", "GenerateOrderPlaced.aspx");
        Assert.Contains($"<option value=\"{distillery}\">{tag} Distillery</option>", browser.Html);
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
        // Row picks the table row holding the item's name. Singleline lets the dot cross line
        // breaks, and the (?!</tr>) guard keeps the match within one row.
        string Row(string html) => System.Text.RegularExpressions.Regex.Match(html, "<tr>(?:(?!</tr>).)*" + tag + " Item(?:(?!</tr>).)*</tr>", System.Text.RegularExpressions.RegexOptions.Singleline).Value;
        // Name finds the posted name of the control in the row whose name ends with the given id,
        // whatever prefix the grid adds.
        string Name(string row, string id) => System.Text.RegularExpressions.Regex.Match(row, "name=\"([^\"]*" + id + ")\"").Groups[1].Value;
        var row = Row(browser.Html);
        Assert.Matches("value=\"100(\\.0+)?\"", row);  // the whole order is still to be placed

        // The row is ticked and 30 is placed with the distillery on 5 March 2024. The tag is used
        // as the remark, so the placed order can be found by it.
        await browser.Post("btnAdd", (Name(row, "ChkOrder"), "on"), (Name(row, "txtRecvQty"), "30"), (Name(row, "Distillery"), distillery),
            (Name(row, "txtPlDate"), "2024-03-05"), (Name(row, "txtRemarks"), tag));
        Assert.Equal(distillery, Sql("SELECT DistilleryId FROM OrderPlacedMaster WHERE OrderReceivedId = @p0 AND Remarks = @p1", order, tag));
        Assert.Equal(30, Convert.ToDouble(Sql("SELECT Qty FROM OrderPlacedDetails d, OrderPlacedMaster m WHERE d.OrderId = m.Id AND m.OrderReceivedId = @p0 AND d.ItemId = @p1", order, item)));
        // Reopened, the row shows what is left to place: 100 - 30 = 70.
        Assert.Matches("value=\"70(\\.0+)?\"", Row(await browser.Open("GenerateOrderPlaced.aspx")));
    }
}
