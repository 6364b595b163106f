/*
 * Tests the Visit Frequency Compliance Report, Tracking Details and the Order Booked Report, all
 * opened from menu group 35.000. The helpers write salesmen, outlets, orders, journey plans and
 * tracker tables straight to the database, and each test tags its names with digits from a fresh
 * id. The visit frequency tests compare a month's planned visits with the distinct days that have
 * orders. The tracking tests create a tracker table per test and check the grid, the search fields
 * and both exports.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 042, second half: Visit Frequency Compliance Report (9421), Tracking Details (9422) (its Order Booked Report, 9420, is 153_pridaTia's: Part153Tests),
// all under Reports (the last two pages built are 128_pridaTia's and 115_pridaTia's, the fuller copies). No page in the build takes salesmen's orders, journey plans or trackers: the tests write them.
public class Part042dTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The tile button must answer with a go('page') script before the page is opened, which
    /// confirms the tile leads to that page.
    /// </summary>
    static async Task<Browser> OpenFromMenu(string tile, string page)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains($"go('{page}')", await browser.Post("Btn-" + tile));
        await browser.Open(page);
        return browser;
    }

    // A salesman under the admin and an outlet of his; returns their ids.
    static (string Salesman, string Customer) SalesmanAndOutlet(string tag)
    {
        // One batch writes the salesman to UserMaster and PUSER under the admin, then the outlet;
        // the outlet's CustomerSegmentId is its own id, so a test can pick the segment by passing
        // the customer's id.
        string salesman = NewId(), customer = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO PUSER (UserId, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1);" +
            "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001');" +
            "INSERT INTO PCustomer (CustomerId, Party, CustomerSegmentId, CustomerSegment) VALUES (@p2, @p3, @p2, @p4)",
            salesman, "042d Salesman " + tag, customer, "042d Outlet " + tag, "042d Segment " + tag);
        return (salesman, customer);
    }

    /// <summary>
    /// Writes an order header with a random id plus one detail row per line; with no lines only the
    /// header is written, which is all the visit frequency test needs.
    /// </summary>
    static void Order(string salesman, string customer, string when, params (string Item, int Large, int Small, int Rate)[] lines)
    {
        var id = Random.Shared.Next(1000000, int.MaxValue);
        // The 15-digit customer id has leading zeros and parses to an int below int.MaxValue.
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p0, @p1, @p2, @p3)", id, int.Parse(customer), DateTime.Parse(when), salesman);
        foreach (var l in lines)
            Run("INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, Rate) VALUES (@p0, @p1, @p2, @p3, @p4)", id, l.Item, l.Large, l.Small, l.Rate);
    }

    [Fact]
    public async Task VisitFrequencyComparesPlannedVisitsWithOrderDays()
    {
        var tag = NewId().Substring(8);
        var (salesman, customer) = SalesmanAndOutlet(tag);
        // Four visits planned in January 2026; orders on three days of it (two on the 5th), one in February.
        var plan = Run("INSERT INTO MJPMaster (ExecutiveID, MonthYear, IsActive) VALUES (@p0, '2026-01-01', 1); SELECT MAX(ID) FROM MJPMaster WHERE ExecutiveID = @p0", salesman);
        foreach (var day in new[] { 5, 12, 19, 26 })
            Run("INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID) VALUES (@p0, @p1, '2', @p2)", plan, new DateTime(2026, 1, day), customer);
        foreach (var when in new[] { "2026-01-05 09:00", "2026-01-05 17:00", "2026-01-12 10:00", "2026-01-26 11:00", "2026-02-02 10:00" })
            Order(salesman, customer, when);
        using var browser = await OpenFromMenu("9421.000", "SelsalixMiniVisitFrequencyComplianceReport.aspx");
        Assert.Contains(">042d Salesman " + tag + "<", browser.Html);
        Assert.Contains(">042d Segment " + tag + "<", browser.Html);
        var page = await browser.Post("btnGo", ("txtFromDate", "Jan-2026"), ("lstUser", salesman), ("lstCustomerSegment", customer));
        // 4 visits are planned and orders fall on 3 distinct January days (5th, 12th, 26th; the
        // two orders on the 5th count once, February's not at all), so compliance is 3 / 4 =
        // 75.00.
        Assert.Contains("<td>042d Salesman " + tag + "</td><td>042d Outlet " + tag + "</td><td>042d Segment " + tag + "</td><td>4</td><td>3</td><td>75.00</td>", page);
        // btnExport is an image input, so the post carries its click coordinates as btnExport.x
        // and btnExport.y.
        Assert.Contains("<td>042d Outlet " + tag + "</td>", Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"))));
        Assert.Contains("042d Outlet " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExportCSV")));
        Assert.Contains("042d Outlet " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExportTxt")));
    }

    [Fact]
    public async Task VisitFrequencyShowsAnOutletsNameAsWritten()
    {
        var tag = NewId().Substring(8);
        var (salesman, customer) = SalesmanAndOutlet(tag);
        // The '&' in the name must reach the grid HTML-encoded as "&amp;".
        Run("UPDATE PCustomer SET Party = @p1 WHERE CustomerId = @p0", customer, "042d Smith & Sons " + tag);
        var plan = Run("INSERT INTO MJPMaster (ExecutiveID, MonthYear, IsActive) VALUES (@p0, '2026-01-01', 1); SELECT MAX(ID) FROM MJPMaster WHERE ExecutiveID = @p0", salesman);
        Run("INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID) VALUES (@p0, '2026-01-05', '2', @p1)", plan, customer);
        using var browser = await OpenFromMenu("9421.000", "SelsalixMiniVisitFrequencyComplianceReport.aspx");
        var page = await browser.Post("btnGo", ("txtFromDate", "Jan-2026"), ("lstUser", salesman), ("lstCustomerSegment", customer));
        Assert.Contains("<td>042d Smith &amp; Sons " + tag + "</td>", page);
    }

    [Fact]
    public async Task VisitFrequencyWithoutAMonthAsksForIt()
    {
        using var browser = await OpenFromMenu("9421.000", "SelsalixMiniVisitFrequencyComplianceReport.aspx");
        // An empty month must stop the report with a prompt.
        Assert.Contains("Please select date", await browser.Post("btnGo", ("txtFromDate", "")));
    }

    [Fact]
    public async Task TrackingDetailsSearchesATrackersRowsByItsColumns()
    {
        // The id stays below 100000000 and becomes part of the table name Tracker_{id}, so each
        // run creates its own table.
        var id = Random.Shared.Next(1000000, 100000000);
        var tag = id.ToString();
        // Name is searchable and in the default report; City is neither, so it must be missing
        // from the default export.
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, Sequence, DefaultReport) VALUES (@p0, 'Name', 'varchar(100)', 1, 1, 1), (@p0, 'City', 'varchar(100)', 0, 2, 0)", id, "042d Tracker " + tag);
        // Besides its tracker columns, the table has ID, LastComment, LastEditDate and IsDelete;
        // IsDelete is left null.
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), City varchar(100), LastComment varchar(100), LastEditDate datetime, IsDelete bit);" +
            $"INSERT INTO Tracker_{id} (ID, Name, City, LastComment, LastEditDate) VALUES (1, 'Alpha {tag}', 'Pune', 'Met', GETDATE()), (2, 'Beta {tag}', 'Goa', '', GETDATE())");
        using var browser = await OpenFromMenu("9422.000", "TrackingDetails.aspx");
        Assert.Contains(">042d Tracker " + tag + "<", browser.Html);
        // The tracker is chosen by its id, the same digits as the tag.
        var page = await browser.Post("btnGo", ("ddlTrackerId", tag));
        Assert.Contains("<td>Alpha " + tag + "</td><td>Pune</td>", page);
        Assert.Contains("<td>Beta " + tag + "</td><td>Goa</td>", page);
        // The search fields come with the rows: a part of a name finds its row alone.
        page = await browser.Post("btnGo", ("txtName", "lpha"));
        Assert.Contains("<td>Alpha " + tag + "</td><td>Pune</td>", page);
        Assert.DoesNotContain("Beta " + tag, page);
        Assert.Contains("Alpha " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
        var report = Browser.FileText(await browser.PostForPopupFile("DefaultExport"));  // the default report's columns only
        Assert.Contains("Alpha " + tag, report);
        // City has DefaultReport 0, so the default export leaves it out.
        Assert.DoesNotContain("Pune", report);
    }

    // A tracker whose table has no LastComment column: its default export holds its default columns.
    [Fact]
    public async Task TrackingDetailsDefaultExportOfATrackerWithoutComments()
    {
        var id = Random.Shared.Next(1000000, 100000000);
        var tag = id.ToString();
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, Sequence, DefaultReport) VALUES (@p0, 'Name', 'varchar(100)', 1, 1, 1), (@p0, 'City', 'varchar(100)', 0, 2, 0)", id, "042d Tracker " + tag);
        // This table lacks LastComment, which the default export must cope with.
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), City varchar(100), LastEditDate datetime, IsDelete bit);" +
            $"INSERT INTO Tracker_{id} (ID, Name, City, LastEditDate) VALUES (1, 'Alpha {tag}', 'Pune', GETDATE())");
        using var browser = await OpenFromMenu("9422.000", "TrackingDetails.aspx");
        Assert.Contains("<td>Alpha " + tag + "</td><td>Pune</td>", await browser.Post("btnGo", ("ddlTrackerId", tag)));
        var report = Browser.FileText(await browser.PostForPopupFile("DefaultExport"));
        Assert.Contains("Alpha " + tag, report);
        Assert.DoesNotContain("Pune", report);
    }

    // 153's Order Booked Report (the built copy of 042's) takes a user named in its address only with that user's password.
    [Fact]
    public async Task OrderBookedReportKeepsTheUserWhenTheAddressHasAWrongPassword()
    {
        var tag = NewId().Substring(8);
        var (salesman, _) = SalesmanAndOutlet(tag);
        // A second user with a known login and the password Db.Pw, whom the address names with a
        // wrong password.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@p0, @p1, @p2, @p3, 2, 1)", NewId(), "042d Other " + tag, "other042d" + tag, Db.Pw);
        using var browser = await OpenFromMenu("9420.000", "zylemminiorderbookedreport.aspx");
        // The salesman under the admin is still listed, so the page stayed with the logged-in
        // admin.
        Assert.Contains(">042d Salesman " + tag + "<", await browser.Open($"zylemminiorderbookedreport.aspx?userid=other042d{tag}&password=wrong"));
    }

    [Fact]
    public async Task TrackingDetailsWithoutATrackerAsksForOne()
    {
        using var browser = await OpenFromMenu("9422.000", "TrackingDetails.aspx");
        // Go without a tracker must ask for one.
        Assert.Contains("Please select Tracker from dropdownlist", await browser.Post("btnGo"));
    }
}
