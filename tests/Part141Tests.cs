using System;
using System.Threading.Tasks;
using Xunit;

// Part 141: Closing Stock Report (ClosingStockReport.aspx, Reports 3411): the chosen distributors' closing stock by item
// and date over a period, in cases (stock over the item's BPC), with its workbook export opened through the page's
// window.open; a To Date before the From Date is refused. The test makes the area, distributors, items and stock.
public class Part141Tests
{
    const string Admin = "000000000000001";
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('ClosingStockReport.aspx')", await browser.Post("Btn-3411.000"));
        await browser.Open("ClosingStockReport.aspx");
        return browser;
    }

    [Fact]
    public async Task ClosingStockReportShowsTheChosenDistributorsStockInCasesAndExportsIt()
    {
        string tag = NewId().Substring(8), area = NewId(), branch = NewId(), first = NewId(), second = NewId(), item = NewId();
        DateTime day = DateTime.Today;
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, 'P141', @p1);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, BranchId, Branch) VALUES (@p2, @p4, @p1, @p3, @p5), (@p6, @p7, @p1, @p3, @p5);" +
            "INSERT INTO PItem (ItemId, Item, ItemAlias, BPC) VALUES (@p8, @p9, 'P141 Alias', 12);" +
            "INSERT INTO ClosingStock (DistributorId, ItemId, ItemCode, ClosingAsOnDate, ClosingStock, StockInTransit, TruckWaiting, InterDepotTranfer) VALUES " +
            "(@p2, @p8, 'C1', @p10, 120, 3, 0, 0), (@p2, @p8, 'C1', @p10, 24, 3, 0, 0), (@p6, @p8, 'C2', @p10, 600, 0, 0, 0)",
            Admin, area, first, branch, "P141 First " + tag, "P141 Branch " + tag, second, "P141 Second " + tag, item, "P141 Item " + tag, day);
        using var browser = await FromTheMenu();
        Assert.Contains("P141 Branch " + tag, browser.Html);
        Assert.Contains("P141 Second " + tag, browser.Html);
        var page = await browser.PostSelected("btnGo", "ddlDistributor", first);
        // 120 + 24 of the first distributor, over a BPC of 12: 12 cases; the second distributor is not chosen.
        Assert.Matches($"P141 First {tag}</td><td>P141 Item {tag}</td><td>P141 Alias</td><td>[^<]*</td><td>12.00</td><td>3.00</td>", page);
        Assert.DoesNotContain("P141 Second " + tag + "</td>", page);
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExcel"));
        Assert.Contains("P141 First " + tag, sheet);
        Assert.Contains("Closing Stock", sheet);
        Assert.DoesNotContain("P141 Second " + tag, sheet);
    }

    [Fact]
    public async Task ClosingStockReportRefusesAToDateBeforeTheFromDate()
    {
        using var browser = await FromTheMenu();
        var page = await browser.Post("btnGo", ("txtFromDate", "10-Dec-2026"), ("txtToDate", "01-Dec-2026"));
        Assert.Contains("To Date cannot be earlier than From Date", page);
    }
}
