/*
 * Tests two reports reached from one menu group: channelwise contribution by customer class, and a
 * distributor's monthly sales and stock summary with Excel and CSV exports. Each test writes its
 * customers, items, distributors, purchases and sales straight into SalesDB through Run. It then
 * posts the report's form and matches whole rows of cells with the Cells pattern. Screen leaves
 * the browser on the report page, and the caller disposes it.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 033's reports, each opened from the menu (Database/Data/ControlMaster.sql, 1330-1331). No page in the build
// makes customers, distributors, purchases or sales, so the tests write their own to the database stand-in, in
// years no other test uses.
public class Part033Tests
{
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

    /// <summary>
    /// A random number of 7 to 10 digits, zero-padded to 15 characters. Substring(9) keeps its last
    /// 6 characters for a tag.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Logs in as admin and opens the menu group. It checks that the button with that id answers
    /// go('url') before opening the page, so a missing menu link fails here.
    /// </summary>
    static async Task<Browser> Screen(string id, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    // A report row's cells: a value in its cell (in a font tag or not), "" an empty cell.
    static string Cells(params string[] values) =>
        string.Join("", Array.ConvertAll(values, v => v == "" ? "<td[^>]*></td>" : "<td[^>]*>(<font[^>]*>)?" + Regex.Escape(v) + "(</font>)?</td>"));

    // Admin's customers of two classes in two channels (segments) buy a brand: this year (from April 2031 to the
    // date, 15 June) against the same dates of 2030; a sale after the date and one before the year are not counted.
    [Fact]
    public async Task ChannelwiseContributionShowsEachChannelsSalesAndShareByCustomerClass()
    {
        // The tag prefixes every name, so that the report's rows can be told from rows written by
        // other tests.
        var tag = "033C" + NewId().Substring(9);
        string division = NewId(), brand = NewId(), item = NewId(), c1 = NewId(), c2 = NewId(), c3 = NewId();
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, 1)", item, tag + " Item", brand, tag + " Brand", division);
        foreach (var (c, cls, segment) in new[] { (c1, " Class A", " GT"), (c2, " Class A", " MT"), (c3, " Class B", " GT") })
        {
            Run("INSERT INTO PCustomer (CustomerId, Party, CustomerClass, CustomerSegment, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", c, tag + " Shop", tag + cls, tag + segment);
            Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", c, division, Admin);
        }
        // This year runs from 1 April 2031 to the date, 15 June, inclusive. So c1's 60, c2's 40
        // and c3's 50 count, and c1's 100 of 16 June does not. Last year, c1's 30 and c2's 10
        // count, while c3's 31 March 2030 falls before April.
        foreach (var (c, date, qty) in new[] { (c1, "2031-05-10", 60), (c2, "2031-06-15", 40), (c3, "2031-04-01", 50), (c1, "2031-06-16", 100),
                     (c1, "2030-06-01", 30), (c2, "2030-04-20", 10), (c3, "2030-03-31", 10) })
            Run("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P033', @p0, @p1, @p2, @p3)", DateTime.Parse(date), c, item, qty);

        using var browser = await Screen("1330.000", "ChannelwiseContribution.aspx");
        Assert.Contains("<option value=\"CUSTOMERCLASS\">Customer Class</option>", browser.Html);
        var page = await browser.Post("btnGenerate", ("txtDt", "15-Jun-2031"), ("ddlRows", "CUSTOMERCLASS"));
        Assert.Contains("Channelwise Contribution as on 15-6-2031", page);
        Assert.Contains($"Brand :{tag} Brand", page);
        // The header row holds the row field, the period, one column per segment, the total, a
        // separator and each segment's share.
        Assert.Matches(Cells(" CUSTOMERCLASS ", " PERIOD ", $" {tag} GT ", $" {tag} MT ", " TOTAL ", "--------", $" {tag} GT SHARE ", $" {tag} MT SHARE "), page);
        // Class A holds c1 (GT) and c2 (MT): 60 + 40 = 100, with shares of 60% and 40%.
        Assert.Matches(Cells(tag + " Class A", "TY", "60.00", "40.00", "100.00", "60.00", "40.00"), page);
        // Class A's last-year row: 30 + 10 = 40, with shares of 30/40 = 75% and 10/40 = 25%.
        Assert.Matches("<tr[^>]*>" + Cells("LY", "30.00", "10.00", "40.00", "75.00", "25.00"), page);
        // Class B is c3 alone, so all 50 is in GT, a 100% share. Its last-year row is all empty
        // because its only old sale falls before April 2030.
        Assert.Matches(Cells(tag + " Class B", "TY", "50.00", "", "50.00", "100.00", "") + "</tr><tr[^>]*>" + Cells("LY", "", "", "", "", ""), page);
        // GT is 60 + 50 = 110 out of 150, giving 110/150 = 73.33% and 40/150 = 26.67%.
        Assert.Matches(Cells("GrandTotal", "TY", "110.00", "40.00", "150.00", "73.33", "26.67"), page);
        // A generated report enables the Excel button; after a bad date it stays disabled.
        Assert.DoesNotContain("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);

        // The export answers a window.open script that names the file. The path is taken from that
        // script and downloaded.
        var file = Regex.Match(await browser.Post("btnExcel", ("txtDt", "15-Jun-2031"), ("ddlRows", "CUSTOMERCLASS")), "window.open\\('([^']*_Secondary_Sales_[^']*)'").Groups[1].Value;
        var sheet = Browser.SheetText(await browser.Download(file));
        Assert.Contains($"Brand :{tag} Brand", sheet);
        Assert.Contains("GrandTotal", sheet);
    }

    [Fact]
    public async Task ChannelwiseContributionRunsNothingOnAMalformedDate()
    {
        using var browser = await Screen("1330.000", "ChannelwiseContribution.aspx");
        // June has 30 days, so 31-Jun-2031 cannot be read and no report is built.
        var page = await browser.Post("btnGenerate", ("txtDt", "31-Jun-2031"), ("ddlRows", "BRANCH"));
        Assert.DoesNotContain("Channelwise Contribution as on", page);
        Assert.Contains("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);
    }

    // A distributor's February 2008 (a leap year: the 29th counts, 1 March does not): its stock before it, purchases
    // and sales (free quantities included) in it, and its closing stock; then the grid exported to Excel.
    [Fact]
    public async Task SalesnStockSummaryShowsADistributorsMonthAndExportsIt()
    {
        var tag = "033S" + NewId().Substring(9);
        string dealer = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dealer, tag + " Dealer");
        // February's opening stock is the 100 bought on 10 January, less the 30 sold and 5 free on
        // 20 January, which leaves 65.
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2008-01-10', 100, 0)", dealer);
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2008-02-01', 50, 10)", dealer);
        // Only the 29 February sale counts in the month: 2008 is a leap year, and 1 March falls
        // outside February.
        foreach (var (date, qty, free) in new[] { ("2008-01-20", 30, 5), ("2008-02-29", 20, 0), ("2008-03-01", 7, 0) })
            Run("INSERT INTO Sales (DistributorId, VoucherDate, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, @p3)", dealer, DateTime.Parse(date), qty, free);

        using var browser = await Screen("1331.000", "SalesnStockSummary.aspx");
        Assert.Contains("<option value=\"2008\">2008</option>", browser.Html);
        var page = await browser.Post("btnDisplay", ("ddlbToDateMonth", "Feb"), ("ddlbToDateYear", "2008"));
        Assert.Contains("FOR THE MONTH OF Feb-2008", page);
        // Opening 65, purchases 50 + 10 free = 60, sales 20, closing 65 + 60 - 20 = 105.
        Assert.Matches(Cells(tag + " Dealer", "65.00", "60.00", "20.00", "105.00"), page);

        var file = Regex.Match(await browser.Post("btnExportToExcel", ("ddlbToDateMonth", "Feb"), ("ddlbToDateYear", "2008")), "window.open\\('([^']*_SampleDataDepletion_[^']*)'").Groups[1].Value;
        var sheet = Browser.SheetText(await browser.Download(file));
        Assert.Contains("FOR THE MONTH OF Feb-2008", sheet);
        Assert.Contains(tag + " Dealer", sheet);
    }

    // The month's CSV export holds every row the grid shows, the first distributor's too (the text has no heading).
    [Fact]
    public async Task SalesnStockSummaryCsvHoldsTheMonthsFirstRow()
    {
        string dealer = NewId(), tag = "033C" + dealer.Substring(9);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dealer, tag + " Dealer");
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2008-02-05', 40, 0)", dealer);

        using var browser = await Screen("1331.000", "SalesnStockSummary.aspx");
        var page = await browser.Post("btnDisplay", ("ddlbToDateMonth", "Feb"), ("ddlbToDateYear", "2008"));
        // There is no stock before February and no sale, so the row reads opening 0, purchases 40,
        // sales 0 and closing 40.
        Assert.Matches(Cells(tag + " Dealer", "0.00", "40.00", "0.00", "40.00"), page);
        // Reads the first cell of the grid's first data row, the row after the header. Singleline
        // lets .*? cross line breaks.
        var first = Regex.Match(page, "id=\"dgAttendance\".*?</tr>\\s*<tr[^>]*>\\s*<td[^>]*>([^<]*)<", RegexOptions.Singleline).Groups[1].Value;
        Assert.NotEqual("", first);
        var csv = Browser.FileText(await browser.PostForFile("btnExportToCSV", ("ddlbToDateMonth", "Feb"), ("ddlbToDateYear", "2008")));
        // The grid HTML-encodes its text while the CSV holds it plain, so the cell is decoded
        // before the search. The comma marks the start of the next field.
        Assert.Contains(System.Net.WebUtility.HtmlDecode(first) + ",", csv);
        Assert.Contains(tag + " Dealer,0.00,40.00,0.00,40.00", csv);
    }
}
