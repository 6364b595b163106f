using System;
using System.Threading.Tasks;
using Xunit;

// Part 143: Distributor Closing Stock Validation (DistributorClosingStockValidation.aspx, Reports 3413): each chosen
// distributor's last reported closing stock of an item beside the stock its transactions give on that day, the rows that
// differ, with the CSV export; Go with no distributor chosen is refused. The test makes the distributors, items and stock.
public class Part143Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DistributorClosingStockValidation.aspx')", await browser.Post("Btn-3413.000"));
        await browser.Open("DistributorClosingStockValidation.aspx");
        return browser;
    }

    [Fact]
    public async Task ClosingStockThatDiffersFromTheTransactionsIsListedAndExported()
    {
        string tag = NewId().Substring(8), distributor = NewId(), other = NewId(), good = NewId(), bad = NewId();
        DateTime day = DateTime.Today;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p2), (@p1, @p3);" +
            "INSERT INTO PItem (ItemId, Item) VALUES (@p4, @p6), (@p5, @p7);" +
            "INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, @p8, @p4, 50), (@p0, @p8, @p5, 40);" +
            "INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, @p8, @p4, 20), (@p0, @p8, @p5, 10);" +
            "INSERT INTO ClosingStock (DistributorId, ItemId, ClosingAsOnDate, ClosingStock) VALUES (@p0, @p4, @p8, 30), (@p0, @p5, @p8, 25), (@p1, @p5, @p8, 5)",
            distributor, other, "P143 Dist " + tag, "P143 Other " + tag, good, bad, "P143 Good " + tag, "P143 Bad " + tag, day);
        using var browser = await FromTheMenu();
        Assert.Contains("P143 Dist " + tag, browser.Html);
        // 40 bought less 10 sold leaves 30, where 25 was reported: 5 short; the other item's 30 agrees.
        var page = await browser.PostSelected("btnGo", "ddlDistributorPlaceholder", distributor);
        Assert.Matches($"P143 Dist {tag}</td><td>P143 Bad {tag}</td><td>[^<]*</td><td>25.00</td><td>30.00</td><td>-5.00</td>", page);
        Assert.DoesNotContain($"P143 Good {tag}</td>", page);
        Assert.DoesNotContain($"P143 Other {tag}</td>", page);
        var csv = Browser.FileText(await browser.PostForFile("btnExportCsv"));
        Assert.Contains($"P143 Bad {tag}", csv);
        Assert.DoesNotContain($"P143 Good {tag}", csv);
    }

    [Fact]
    public async Task GoWithNoDistributorIsRefused()
    {
        using var browser = await FromTheMenu();
        Assert.Contains("Please select at least one distributor.", await browser.Post("btnGo"));
    }
}
