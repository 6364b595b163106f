/*
 * Checks the dashboard and analysis screens of Part 321 against sales whose totals are known in
 * advance, and their filters and refusals. Most tests open a screen as admin. One logs in through
 * Login.aspx as a distributor's own user, to check that the lists keep to that user's
 * distributors. The dashboard tests first post btnGo with distributor and year, then ask for a
 * listing or the year-to-date grid in the same session. Seeded rows are deleted in finally blocks.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 321, the dashboards and analyses: Dashboard Outlet Segment (Dashboards 5071: the chosen distributors' sales of a
// financial year by outlet segment, through 213's pr_DashboardCustomerSegmentAnalysis, and their year to date against the
// year before, prDashboardYTDSalesAnalysis written from it), Stock And Sales Analysis
// (Reports 5084: its groups and filters, and a date it refuses) and Product Launching Report (Reports 5082: its
// brand and item lists), each opened from the menu, on rows the tests make.
public class Part321dTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Zero-pads a random number to a 15-character id.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static string Tag(string part) => part + Random.Shared.Next(1000000, 9999999);

    // FY 2019-2020: segment A sells 30 + 10, segment B 25; the sale of May 2018 is another year's.
    [Fact]
    public async Task DashboardOutletSegmentShowsEachSegmentsSalesOfTheYear()
    {
        string tag = Tag("321E"), dist = Id15(), item = Id15(), c1 = Id15(), c2 = Id15();
        // The distributor is validated for a division whose id is its own id. The two customers
        // are in segments A and B, and the 100 sold in May 2018 falls before the financial year
        // chosen.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1); INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p0, 1);" +
            " INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p2, @p3, 1); INSERT INTO PCustomer (CustomerId, Party, CustomerSegment) VALUES (@p4, @p5, @p6), (@p7, @p8, @p9);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, '2019-06-05', @p4, @p2, 30), (@p0, '2020-02-05', @p4, @p2, 10), (@p0, '2019-09-05', @p7, @p2, 25), (@p0, '2018-05-05', @p7, @p2, 100)",
            dist, tag + " Dealer", item, tag + " Item", c1, tag + " One", tag + " A", c2, tag + " Two", tag + " B");
        try
        {
            // int.Parse drops the padding, e.g. "000000001234567" becomes "1234567", which is the
            // form the distributor list uses as option values.
            var distValue = int.Parse(dist).ToString();
            using var browser = await Browser.AdminOnScreen("40.000", "5071.000", "DashboardOutletSegment.aspx");
            Assert.Contains("<option value=\"" + distValue + "\">" + tag + " Dealer</option>", browser.Html);
            var page = await browser.Post("btnGo", ("lstDistributor", distValue), ("ddlYear", "2019-2020"), ("ddlUnit", "1"));
            // Each segment is matched as a JSON pair with its value quoted, two decimals optional,
            // and the space after "name": optional.
            Assert.Matches("\\{\"name\": ?\"" + tag + " A\",\"y\":\"40(\\.00)?\"\\}", page);
            Assert.Matches("\\{\"name\": ?\"" + tag + " B\",\"y\":\"25(\\.00)?\"\\}", page);
            // Only one distributor was posted, so the count is 1.
            Assert.Contains("Count of distributors: 1", page);
        }
        finally
        {
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM PCustomer WHERE CustomerId IN (@p1, @p2); DELETE FROM PItem WHERE ItemId = @p3;" +
                " DELETE FROM DistributorDivisionVerification WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0", dist, c1, c2, item);
        }
    }

    // This financial year to today: segment A sells 12 (of which 4 today); the same days of last year 8, a growth of 50 %.
    [Fact]
    public async Task DashboardOutletSegmentShowsEachSegmentsYearToDateAgainstLastYears()
    {
        string tag = Tag("321Y"), dist = Id15(), item = Id15(), c1 = Id15();
        // Cuts today's time off through the style 120 conversion and reads the fiscal year PDate
        // gives that day, so the year posted holds the sales dated today.
        var year = Sql("SELECT FYear FROM PDate WHERE Date = CONVERT(datetime, CONVERT(varchar(10), GETDATE(), 120))").ToString();
        // Sales of 4 today and 8 on the year's first day make 12. The 8 one year back falls in
        // last year's span, but the 100 two days later lies past it, giving (12 - 8) / 8 = 50 %.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1); INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p0, 1);" +
            " INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p2, @p3, 1); INSERT INTO PCustomer (CustomerId, Party, CustomerSegment) VALUES (@p4, @p5, @p6);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, GETDATE(), @p4, @p2, 4), (@p0, (SELECT MIN(Date) FROM PDate WHERE FYear = @p7), @p4, @p2, 8)," +
            " (@p0, DATEADD(year, -1, GETDATE()), @p4, @p2, 8), (@p0, DATEADD(day, 2, DATEADD(year, -1, GETDATE())), @p4, @p2, 100)",
            dist, tag + " Dealer", item, tag + " Item", c1, tag + " One", tag + " A", year);
        try
        {
            using var browser = await Browser.AdminOnScreen("40.000", "5071.000", "DashboardOutletSegment.aspx");
            // btnGo comes first, so distributor and year are chosen before the year-to-date
            // analysis is asked for.
            await browser.Post("btnGo", ("lstDistributor", int.Parse(dist).ToString()), ("ddlYear", year), ("ddlUnit", "1"));
            var page = await browser.Post("btnYTDSalesAnalysis");
            // Segment, this year, last year and growth must be consecutive cells.
            Assert.Matches("<td>" + tag + " A</td><td>12(\\.00)?</td><td>8(\\.00)?</td><td>50(\\.00)?</td>", page);
            Assert.Contains("Count of distributors: 1", page);
            // The export keeps the report's own column names, in the file and in the grid shown after it.
            Assert.Matches(">Outlet Segment</td><td[^>]*>YTD</td>", Browser.FileText(await browser.PostForPopupFile("btExcel", ("btExcel.x", "1"), ("btExcel.y", "1"))));
            // The cells may be th or td, so either header form passes.
            Assert.Matches(">Outlet Segment</t[dh]><t[dh][^>]*>YTD</t[dh]>", await browser.Post("btnYTDSalesAnalysis"));
        }
        finally
        {
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p1; DELETE FROM PItem WHERE ItemId = @p2;" +
                " DELETE FROM DistributorDivisionVerification WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0", dist, c1, item);
        }
    }

    [Fact]
    public async Task DashboardOutletSegmentFindsNoDataAfterClear()
    {
        using var browser = await Browser.AdminOnScreen("40.000", "5071.000", "DashboardOutletSegment.aspx");
        await browser.Post("btnClear");
        // After clear, the listing must find nothing to show.
        Assert.Contains("Data not found", await browser.Post("btnOutletSegmentListing"));
    }

    // A distributor's own login (type 3) lists only its distributors, also after choosing a distributor type.
    [Fact]
    public async Task DashboardOutletSegmentKeepsADistributorsLoginToItsOwnDistributors()
    {
        // The login is "u321r" plus the id's last six characters, e.g. "000000001234567" gives
        // "u321r234567".
        string tag = Tag("321R"), user = Id15(), login = "u321r" + user.Substring(9), type = Id15(), own = Id15(), other = Id15();
        // Both distributors share one type; own is tied to the new user and other to a fresh id.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 3, 1, 0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, IsActive, UserId, DistributorTypeId, DistributorType) VALUES (@p2, @p3, 1, @p0, @p4, @p5), (@p6, @p7, 1, @p8, @p4, @p5);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p2, @p2, 1), (@p6, @p6, 1)",
            user, login, own, tag + " Own", type, tag + " Type", other, tag + " Other", Id15());
        try
        {
            // A new Browser with no admin session signs in with the distributor user's login.
            using var browser = new Browser();
            await browser.Open("Login.aspx");
            await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
            Assert.Contains(tag + " Own</option>", await browser.Open("DashboardOutletSegment.aspx"));
            // Both distributors fit the type chosen, so only the tie to the login can keep Other
            // out of the list.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributorType"), ("ddlDistributorType", type));
            Assert.Contains(tag + " Own</option>", page);
            Assert.DoesNotContain(tag + " Other</option>", page);
        }
        finally
        {
            Sql("DELETE FROM DistributorDivisionVerification WHERE DistributorId IN (@p0, @p1); DELETE FROM PDistributor WHERE DistributorId IN (@p0, @p1); DELETE FROM UserMaster WHERE Id = @p2",
                own, other, user);
        }
    }

    [Fact]
    public async Task StockAndSalesAnalysisListsItsGroupsAndRefusesABadDate()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "5084.000", "ReportTransactionTrans.aspx");
        // Division must be the first option of lstGroup.
        Assert.Matches("<select name=\"lstGroup\"[^>]*>\\s*<option value=\"[^\"]+\">Division</option>", browser.Html);
        Assert.Contains(">Select A Filter</option>", browser.Html);
        Assert.Contains("Invalid Date, Enter date in &#39;dd-MMM-yyyy&#39; format",
            await browser.Post("btnGenrate", ("cmbOption", "From Date - To Date"), ("txtFromDate", "31-Feb-2026"), ("txtToDate", "31-Mar-2026")).ContinueWith(t => t.Result.Replace("'", "&#39;")));
    }

    [Fact]
    public async Task ProductLaunchingReportListsTheBrandsAndItems()
    {
        string tag = Tag("321B"), item = Id15(), brand = Id15();
        // The item and its brand each get an alias built from the tag.
        Sql("INSERT INTO PItem (ItemId, Item, ItemAlias, BrandId, Brand, BrandAlias) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", item, tag + " Vodka", "V" + tag, brand, tag + " Frost", "F" + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "5082.000", "ProductLaunchingReport.aspx");
            // Option values join the id and the alias with an underscore, e.g. the brand id, "_F"
            // and the tag.
            Assert.Contains($"<option value=\"{brand}_F{tag}\">{tag} Frost</option>", browser.Html);
            Assert.Contains($"<option value=\"{item}_V{tag}\">{tag} Vodka</option>", browser.Html);
        }
        finally
        {
            Sql("DELETE FROM PItem WHERE ItemId = @p0", item);
        }
    }
}
