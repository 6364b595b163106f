/*
 * Checks the Depletion Report for one run's data. Sql first writes two distributors, a customer,
 * an own item, a competition item and sales spread over dates and distributors. OpenReport then
 * reaches the page through the Reports tile. The first test switches the product list to own and
 * competition and filters by one distributor and March. It then checks the grid, the CSV export
 * and the one-row-a-bill view. The second test checks that a reversed date range is refused.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 030: Depletion Report (Reports), what the distributors sold to their outlets between two dates, filtered by
// the page's lists, shown and exported as CSV. No page in the build makes distributors, outlets, items or sales, so
// the test writes its own to the database stand-in.
public class Part030Tests
{
    /// <summary>
    /// Next(1000000, int.MaxValue) has 7 to 10 digits and is padded to 15, e.g. 1234567 gives
    /// "000000001234567". Its last eight characters, Substring(7), make the run's tag.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Posts the Reports tile and then the report's tile, checks that the reply sends the browser
    /// to DepletionReport.aspx, and then opens it.
    /// </summary>
    static async Task<Browser> OpenReport()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DepletionReport.aspx')", await browser.Post("Btn-1300.000"));
        await browser.Open("DepletionReport.aspx");
        return browser;
    }

    [Fact]
    public async Task ShowsTheDistributorsSalesToItsOutletsOwnAndCompetitionAndExportsThem()
    {
        string dist = NewId(), other = NewId(), customer = NewId(), item = NewId(), rival = NewId(), brand = NewId(), rivalBrand = NewId();
        var tag = "P030 " + dist.Substring(7);
        foreach (var d in new[] { dist, other })
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", d, tag + " Dist " + d);
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Shop");
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Soap", brand, tag + " Soap Brand");
        Sql("INSERT INTO PItemCompetition (ItemId, Item, BrandId, Brand) VALUES (@p0, @p1, @p2, @p3)", rival, tag + " Rival Soap", rivalBrand, tag + " Rival Brand");
        // Soap: 10 (+2 free) and 4 at 5.00 in March; 100 in April (after). The rival's soap: 7 at 3.00. The other distributor: 50.
        foreach (var (d, itemId, date, qty, free, price) in new[] { (dist, item, "2024-03-05", 10, 2, 5), (dist, item, "2024-03-20", 4, 0, 5), (dist, item, "2024-04-02", 100, 0, 5),
                     (dist, rival, "2024-03-11", 7, 0, 3), (other, item, "2024-03-11", 50, 0, 5) })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES (@p0, 'P030', @p1, @p2, @p3, @p4, @p5, @p6)",
                d, DateTime.Parse(date), customer, itemId, qty, free, price);

        using var browser = await OpenReport();
        // The distributor list uses the id without leading zeros, so int.Parse turns
        // "000000001234567" into "1234567". The id always fits an int because it came from Next
        // below int.MaxValue.
        var distValue = int.Parse(dist).ToString();
        Assert.Contains($"<option value=\"{distValue}\">{tag} Dist {dist}</option>", browser.Html);
        // Before the sales-for choice changes, the lists hold only own brands, so the competition
        // brand must not appear yet.
        Assert.DoesNotContain(tag + " Rival Brand", browser.Html);
        // Own and competition products: the lists hold the competition's brands too.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSalesfor"), ("ddlSalesfor", "2"));
        Assert.Contains($"<option value=\"{int.Parse(rivalBrand)}\">{tag} Rival Brand</option>", page);

        // With promotion included, the March soap rows count sold and free together, 10 + 2 + 4 =
        // 16. Their value counts only sold units at 5.00, (10 + 4) × 5 = 70.00. The April sale of
        // 100 is after the to date and is left out.
        page = await browser.Post("btnGo", ("ddlSalesfor", "2"), ("lstDistributor", distValue), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("chkIncludePromotion", "on"));
        // The rival soap row is 7 at 3.00, which gives 21.00.
        Assert.Matches(Browser.Cells(tag + " Dist " + dist, customer, tag + " Shop", tag + " Rival Soap", tag + " Rival Brand", "7.000", "21.00"), page);
        Assert.Matches(Browser.Cells(tag + " Dist " + dist, customer, tag + " Shop", tag + " Soap", tag + " Soap Brand", "16.000", "70.00"), page);
        // The other distributor's 50 is not in the posted list, so its name must not close any
        // cell.
        Assert.DoesNotContain(tag + " Dist " + other + "</td>", page);

        // The CSV reply is a window.open script naming the file, and the regex takes that .csv
        // path to download. The file quotes each field.
        page = await browser.Post("btnCSV", ("ddlSalesfor", "2"));
        var file = Regex.Match(page, @"window\.open\('([^']+\.csv)'").Groups[1].Value;
        var csv = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains($"\"{tag} Dist {dist}\",\"{customer}\",\"{tag} Shop\",\"{tag} Soap\",\"{tag} Soap Brand\",\"16.000\",\"70.00\"", csv);

        // With the invoice details, one row a bill.
        page = await browser.Post("btnGo", ("ddlSalesfor", "2"), ("lstDistributor", distValue), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("chkIncludeInvoiceDetails", "on"));
        // Invoice details split March by bill. The bill of 20 March is 4 × 5.00 = 20.00 and shows
        // its date as "20 Mar 2024".
        Assert.Matches(Browser.Cells(tag + " Dist " + dist, "P030", "20 Mar 2024", customer, tag + " Shop", tag + " Soap", tag + " Soap Brand", "4.000", "20.00"), page);
    }

    [Fact]
    public async Task AFromDateAfterTheToDateIsRefused()
    {
        using var browser = await OpenReport();
        var page = await browser.Post("btnGo", ("txtFromDate", "31-Mar-2024"), ("txtToDate", "01-Mar-2024"));
        Assert.Contains("From Date Must be less than To Date.", page);
        // No grid is rendered when the dates are refused.
        Assert.DoesNotContain("id=\"dgReportGrid\"", page);
    }
}
