/*
 * Opens report screens under the admin's menu, first inserting the distributors' orders, purchases
 * and sales they read, keyed by random 15-digit ids. Each test checks the figures on screen and
 * then in the Excel and text downloads. OpenFromMenu makes sure the tile's script names the page
 * before the page is opened.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 051: Report1 (Orders Received 1510, Orders Placed 1511, Primary Achievement 1512 under Reports) and Secondary
// Sale Comparison (1513). No page in the build makes distributors' orders or purchases: the tests insert them.
public class Part051Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Signs in, opens menu group 35.000, checks that the tile's go() call names the page, then
    /// opens it; the page may carry a query string such as REPORT=RECV.
    /// </summary>
    static async Task<Browser> OpenFromMenu(string tile, string page)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains($"go('{page}')", await browser.Post("Btn-" + tile));
        await browser.Open(page);
        return browser;
    }

    [Fact]
    public async Task OrdersReceivedListsTheDistributorsOrderOfTheDayTyped()
    {
        string id = NewId();
        var day = DateTime.Today.AddDays(-1); // an earlier day typed into the date box, not today's
        // One id serves as user, distributor, item and order, so every key column in these rows
        // holds the same value.
        Run("INSERT INTO UserMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO DistributorMaster (Id, UserId) VALUES (@p0, @p0);" +
            "INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p2);" +
            "INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate, Remarks) VALUES (@p0, @p0, @p3, 'P051');" +
            "INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty, Date) VALUES (@p0, @p0, 7, @p3)",
            id, "P051 Dist " + id, "P051 Item " + id, day);
        using var browser = await OpenFromMenu("1510.000", "Report1.aspx?REPORT=RECV");
        Assert.Contains("P051 Dist " + id, browser.Html);
        // The date is formatted with the invariant culture, so the month abbreviation stays in
        // English.
        var page = await browser.Post("btnDisplay", ("ddlDistributor", id), ("txtDate", day.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)));
        Assert.Matches("P051 Item " + id + "</td><td>7(\\.00)?</td>", page);
        // The Excel download must carry the same item and quantity cells as the screen.
        Assert.Matches("P051 Item " + id + "</td><td>7(\\.00)?</td>", Encoding.UTF8.GetString(await browser.PostForFile("btnExcel")));
        Assert.Contains("P051 Item " + id, Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    [Fact]
    public async Task SecondarySaleComparisonSetsPurchasesAgainstSales()
    {
        string id = NewId();
        // The purchase of 20 and the sale of 8 are dated today; the sale of 100 is 40 days back.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            "INSERT INTO AreaLevelMaster (AreaId, Area, State) VALUES (@p0, @p0, @p1); INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p2, @p0, 1);" +
            "INSERT INTO CompanyPurchases (DistributorId, ItemId, VoucherDate, PurchaseQuantity) VALUES (@p0, @p0, @p3, 20);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'A', @p3, @p0, 8), (@p0, 'B', @p4, @p0, 100)",
            id, "P051 State " + id, "P051 Dist " + id, DateTime.Today, DateTime.Today.AddDays(-40));
        using var browser = await OpenFromMenu("1513.000", "SecondarySaleComparision.aspx");
        var page = await browser.Post("btnDisplay", ("txtNoOfDays", "30"));
        // With 30 days only today's sale counts: purchases 20, sales 8, difference 20 - 8 = 12,
        // for the state total and for the distributor row.
        Assert.Matches("STATE : P051 State " + id + "</td><td>20(\\.00)?</td><td>8(\\.00)?</td><td>12(\\.00)?</td>", page);
        Assert.Matches("- P051 Dist " + id + "</td><td>20(\\.00)?</td><td>8(\\.00)?</td><td>12(\\.00)?</td>", page);
        // The state row must come between GridView1 and GridView2, that is, in the first grid.
        Assert.Matches("(?s)id=\"GridView1\".*STATE : P051 State " + id + ".*id=\"GridView2\"", page);  // the analysis, this year's
        Assert.Contains("- P051 Dist " + id, Encoding.UTF8.GetString(await browser.PostForFile("btnExcel")));
        Assert.Contains("- P051 Dist " + id, Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    [Fact]
    public async Task SecondarySaleComparisonWithoutStockNormSaysSo()
    {
        using var browser = await OpenFromMenu("1513.000", "SecondarySaleComparision.aspx");
        Assert.Contains("Stock Norms Cannot be Blank", await browser.Post("btnDisplay", ("txtNoOfDays", "")));
    }
}
