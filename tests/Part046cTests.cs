/*
 * Covers five dashboard, target and stock screens by inserting favourite reports, outlets,
 * distributors, targets, purchases and sales with random ids, then posting to each screen as the
 * admin and checking both the HTML and the saved rows. Run writes one statement per fresh
 * connection and Scalar reads one value, and both bind values by position from @p0 onward.
 * Favourite seeds a report with a per-user row that starts off the dashboard, and OnDashboard
 * counts whether a save moved it on. FinancialYear turns a date into the April-to-March year label
 * under which the target and stock tests store their rows.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 046, second lot: Dashboard Selection (DashBoard, Dashboards 1463), Sales Dashboard (DashboardNewUI, 1464), Outlet
// Target (Transactions 1465), Primary Target (1466), Stock And Sale (STKAndSale, Reports 1467). No page in the build makes
// favourite reports, outlets, distributors, targets, purchases or sales, so the tests write their own to the database stand-in.
public class Part046cTests
{
    /// <summary>
    /// The admin's user id, under which favourites, salesman mappings and dashboard rows are
    /// written so that the admin session sees them.
    /// </summary>
    const string Admin = "000000000000001";

    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> OpenScreen(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    // The name of the check box whose label starts with the text.
    static string BoxOf(string html, string label) =>
        Regex.Match(html, "name=\"([^\"]+)\"[^>]*/><label[^>]*>" + Regex.Escape(label)).Groups[1].Value;

    // A favourite report of the admin's with a graph type, listed on the dashboard selection.
    static string Favourite(string title, string graph)
    {
        // IsDashBoard starts at 0, so any later count of 1 can only come from the screen's save.
        string id = NewId();
        Run("INSERT INTO FavouriteReport (Id, UserId, ReportTitle, Format) VALUES (@p0, @p1, @p2, '5')", id, Admin, title);
        Run("INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard, GraphType) VALUES (@p0, @p1, 0, @p2)", id, Admin, graph);
        return id;
    }

    /// <summary>
    /// Counts the per-user rows flagged for the dashboard: 1 means the save put the report on it, 0
    /// means it did not.
    /// </summary>
    static long OnDashboard(string id) => Convert.ToInt64(Scalar("SELECT COUNT(*) FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND IsDashBoard = 1", id));

    [Fact]
    public async Task DashBoardKeepsTheTickedReportsOnTheDashboard()
    {
        string tag = "P046c " + NewId().Substring(8);
        // Three favourites with Bar, Table and Pie graph types are created. Only the first two are
        // ticked later, so the expected counts are 1, 1 and 0.
        string chart = Favourite(tag + " Chart", "Bar"), table = Favourite(tag + " Table", "Table"), other = Favourite(tag + " Other", "Pie");
        using var browser = await OpenScreen("40.000", "1463.000", "DashBoard.aspx");
        // The list label joins the title, the id and the graph type in brackets, for example the
        // tag, Table, the id, then (Table).
        Assert.Contains($"{tag} Table {table} (Table)", browser.Html);
        await browser.Post("btUpdate", (BoxOf(browser.Html, tag + " Chart"), "on"), (BoxOf(browser.Html, tag + " Table"), "on"));
        // Comparing tuples checks all three counts in one assertion.
        Assert.Equal((1L, 1L, 0L), (OnDashboard(chart), OnDashboard(table), OnDashboard(other)));
    }

    [Fact]
    public async Task DashBoardRefusesTwoHtmlTables()
    {
        string tag = "P046c " + NewId().Substring(8);
        // Both favourites have the Table graph type, so ticking both must be refused as a whole
        // and leave neither on the dashboard.
        string one = Favourite(tag + " One", "Table"), two = Favourite(tag + " Two", "Table");
        using var browser = await OpenScreen("40.000", "1463.000", "DashBoard.aspx");
        var page = await browser.Post("btUpdate", (BoxOf(browser.Html, tag + " One"), "on"), (BoxOf(browser.Html, tag + " Two"), "on"));
        Assert.Contains("Select Only One HTML DashBoard.", page);
        Assert.Equal((0L, 0L), (OnDashboard(one), OnDashboard(two)));
    }

    [Fact]
    public async Task DashboardNewUIListsTheMonthsAndRefusesAnUnknownUser()
    {
        // The empty UserERPCode opens the page without choosing a user.
        using var browser = await OpenScreen("40.000", "1464.000", "DashboardNewUI.aspx?UserERPCode=");
        // The expected month comes from yesterday, not today, so on the first day of January the
        // selected value is DEC with the previous year.
        var month = DateTime.Today.AddDays(-1);
        // ToString("MMM") follows the current culture and is upper-cased to form values such as
        // MAR, a hyphen, then the year.
        Assert.Matches("<option selected=\"selected\" value=\"" + month.ToString("MMM").ToUpper() + "-" + month.Year + "\">", browser.Html);
        // An unknown ERP code gets a message that names the code instead of a dashboard.
        Assert.Contains("User with ERPCode=P046cNobody Does not Exist", await browser.Open("DashboardNewUI.aspx?UserERPCode=P046cNobody"));
    }

    [Fact]
    public async Task OutletTargetShowsTheOutletsBrandTargetsMonthByMonth()
    {
        // One random id tags this test, while the customer, its user, its group and the brand each
        // get their own id.
        string cust = NewId(), user = NewId(), group = NewId(), brand = NewId(), tag = "P046c " + cust.Substring(8);
        int y = DateTime.Today.Year;
        // The year label joins the calendar year and the next one with a hyphen.
        string year = y + "-" + (y + 1);
        // The outlet is a type 3 user whose login is its own id. CustomerMaster links the customer
        // to this user, and the targets are stored against the user id, not the customer id.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@p0, @p1, @p0, '', 3, 1)", user, tag + " Outlet");
        Run("INSERT INTO CustomerMaster (Id, UserId) VALUES (@p0, @p1)", cust, user);
        Run("INSERT INTO PCustomer (CustomerId, Party, CustomerGroupId, CustomerGroup, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", cust, tag + " Outlet", group, tag + " Group");
        // Records the admin as the customer's salesman in division '000000000000001'.
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, '000000000000001', @p1)", cust, Admin);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1)", brand, "0 " + tag + " Brand");
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, SaleQuantity) VALUES ('P046c', 'P046c', GETDATE(), @p0, 1)", cust);
        // Targets of 120 in month 4 and 30 in month 5, which add up to 150.
        foreach (var (month, qty) in new[] { (4, 120), (5, 30) })
            Run("INSERT INTO OutletTarget (CustomerId, BrandId, Year, Month, Quantity) VALUES (@p0, @p1, @p2, @p3, @p4)", user, brand, year, month, qty);
        using var browser = await OpenScreen("45.000", "1465.000", "OutletTarget.aspx");
        Assert.Contains($"<option value=\"{group}\">{tag} Group</option>", browser.Html);
        var page = await browser.Post("btGetTarget", ("cmbCustomerGroup", group), ("cmbYear", year));
        Assert.Contains($"<option selected=\"selected\" value=\"{user}\">{tag} Outlet</option>", page);
        // A trailing .000 before a tag is stripped so the quantities compare as whole numbers. The
        // brand's cells must read 150, 120 and 30, with the total first and then the two months.
        Assert.Matches(">0 " + tag + " Brand</a>\\s*</td>" + Browser.Cells("150", "120", "30"), Regex.Replace(page, @"\.000<", "<"));
    }

    // The financial year (from April, the FIRSTMONTH setting) that today falls in, as the target screens label it.
    static string FinancialYear(DateTime d) { int y = d.Month < 4 ? d.Year - 1 : d.Year; return y + "-" + (y + 1); }

    [Fact]
    public async Task PrimaryTargetShowsTheDistributorsBrandTargetsMonthByMonth()
    {
        // FinancialYear moves January to March back one year: a date in February of year y gives
        // (y-1)-y, and one in April gives y-(y+1).
        string dist = NewId(), brand = NewId(), tag = "P046c " + dist.Substring(8), year = FinancialYear(DateTime.Today);
        Run("INSERT INTO DistributorMaster (Id, ContactPerson) VALUES (@p0, @p1)", dist, tag + " Dist");
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1)", brand, "0 " + tag + " Brand");
        // The targets for months 4 and 5 are stored under the financial-year label that the screen
        // is then asked for.
        foreach (var (month, qty) in new[] { (4, 120), (5, 30) })
            Run("INSERT INTO DistributorPrimaryTarget (DistributorId, BrandId, Year, Month, Quantity) VALUES (@p0, @p1, @p2, @p3, @p4)", dist, brand, year, month, qty);
        using var browser = await OpenScreen("45.000", "1466.000", "PrimaryTarget.aspx");
        Assert.Contains($"value=\"{dist}\">{tag} Dist</option>", browser.Html);
        var page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("cmbYear", year));
        // The brand's cells with 120 and 30 come after the Target header, and a 150 cell appears
        // later in the page.
        Assert.Matches(@">Target</a>\s*</td>" + Browser.Cells("0 " + tag + " Brand", "120", "30") + ".*" + Browser.Cells("150"), Regex.Replace(page, @"\.000<", "<"));
    }

    [Fact]
    public async Task StkAndSaleShowsTheStockPositionOfTheStatesDistributors()
    {
        string dist = NewId(), state = NewId(), item = NewId(), tag = "P046c " + dist.Substring(8);
        var today = DateTime.Today;
        // Subtracting the day of the month reaches the last day of the previous month, and four
        // more days go further back, so the first purchase and sale fall before this month and
        // count toward the opening stock.
        var before = today.AddDays(-today.Day - 4);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive, StateId, State, Region) VALUES (@p0, @p1, 1, @p2, @p3, @p4)", dist, tag + " Dist", state, tag + " State", tag + " Region");
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '000000000000001', @p1)", dist, Admin);
        // StockNorm is stored as the text '10', which the report shows in its norm column.
        Run("INSERT INTO DistributorMaster (Id, ContactPerson, StockNorm) VALUES (@p0, @p1, '10')", dist, tag + " Dist");
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1)", item, tag + " Item");
        // The target's BrandId holds the item id, and the row uses the current financial year and
        // calendar month, which gives the plan of 200.
        Run("INSERT INTO DistributorPrimaryTarget (DistributorId, BrandId, Year, Month, Quantity) VALUES (@p0, @p1, @p2, @p3, 200)", dist, item, FinancialYear(today), today.Month);
        // Before this month 100 are bought and 30 sold, leaving 70 as opening stock. This month 50
        // are bought and 20 sold.
        foreach (var (date, bought, sold) in new[] { (before, 100, 30), (today, 50, 20) })
        {
            Run("INSERT INTO CompanyPurchases (DistributorId, ItemId, VoucherDate, PurchaseQuantity) VALUES (@p0, @p1, @p2, @p3)", dist, item, date, bought);
            Run("INSERT INTO Sales (DistributorId, ItemId, VoucherDate, SaleQuantity) VALUES (@p0, @p1, @p2, @p3)", dist, item, date, sold);
        }
        using var browser = await OpenScreen("35.000", "1467.000", "STKAndSale.aspx");
        Assert.Contains($"<option value=\"{state}\">{tag} State</option>", browser.Html);
        // Without txtDt the blank-date message comes back instead of a report.
        Assert.Contains("Date should not be blank", await browser.Post("btnGenerate", ("ddlState", state)));
        // The date is posted in MM/dd/yyyy form.
        var page = await browser.Post("btnGenerate", ("ddlState", state), ("txtDt", today.ToString("MM/dd/yyyy")));
        // Plan 200, bought 50 and sold 20 this month on an opening stock of 70: closing 100, the norm 10 days, 25% achieved.
        Assert.Matches(Browser.Cells(tag + " Dist", "200.00", "50.00", "0.00", "20.00", "70.00", "100.00", "10"), page);
        // 25.00 matches this month's 50 bought out of the plan of 200.
        Assert.Matches(Browser.Cells("25.00", "0.00"), page);
        // The Excel export is read as UTF-8 text and must hold the distributor's row with its
        // plan.
        Assert.Matches(Browser.Cells(tag + " Dist", "200.00"), System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExcel")));
    }
}
