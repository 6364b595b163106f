/*
 * Drives the depletion report as the admin would, through its menu and button, and checks its
 * grid, its CSV export and its date check. Report walks the menu to the button, checks that the
 * button's script names the page, and opens it. The first test seeds one area, distributor,
 * outlet, item and three sales. It then checks that only the March sales are summed, with their
 * free quantity, and that the CSV repeats the same row. Each run's rows carry fresh ids and a tag,
 * so they cannot be confused with earlier data.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 137: Selsalix Depletion Report (Reports, 3450; prjESpirt.SelsalixDepletionReport): what the distributors of an
// area sold to their outlets between two dates, by outlet and item, with the free quantity when promotions are
// included, and its CSV export. The tests make the area, distributor, outlet, item and sales.
public class Part137Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number from 1,000,000 up to int.MaxValue - 1, zero-padded to 15 characters, e.g.
    /// 1234567 becomes "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Report()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        // The button's reply only carries the script that would open the page, so the page is
        // opened directly once that script is seen.
        Assert.Contains("go('SelsalixDepletionReport.aspx')", await browser.Post("Btn-3450.000"));
        await browser.Open("SelsalixDepletionReport.aspx");
        return browser;
    }

    [Fact]
    public async Task ListsTheAreasSalesByOutletAndItemWithPromotionsAndExportsThem()
    {
        // The tag is the last seven characters of a fresh id, added to every name so the
        // assertions match only this run's rows.
        string tag = NewId().Substring(8), area = NewId(), distributor = NewId(), outlet = NewId(), item = NewId();
        // Sale V3 is dated in April, outside the range posted below, so its 50 must not reach the
        // totals.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p1, @p2, @p0);" +
            "INSERT INTO PCustomer (CustomerId, Party) VALUES (@p3, @p4);" +
            "INSERT INTO PItem (ItemId, Item, Brand) VALUES (@p5, @p6, 'P137');" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES " +
            "(@p1, 'V1', '2031-03-05', @p3, @p5, 4, 1, 2.5), (@p1, 'V2', '2031-03-20', @p3, @p5, 6, 2, 2.5), (@p1, 'V3', '2031-04-02', @p3, @p5, 50, 0, 2.5)",
            area, distributor, "P137 Distributor " + tag, outlet, "P137 Outlet " + tag, item, "P137 Item " + tag);
        using var browser = await Report();
        // With the promotion box on, the quantity adds the free units: 4 + 6 sold plus 1 + 2 free
        // gives 13.
        var page = await browser.Post("btnGo", ("txtFromDate", "01-Mar-2031"), ("txtToDate", "31-Mar-2031"), ("txtAreaID", area), ("chkIncludePromotion", "on"));
        // March's two sales: 10 sold and 3 free, valued 10 x 2.5.
        Assert.Matches($"P137 Distributor {tag}</td><td>{outlet}</td><td>P137 Outlet {tag}</td><td>P137 Item {tag}</td><td>P137</td><td>13(\\.0+)?</td><td>25.00</td>", page);
        var csv = Browser.FileText(await browser.PostForPopupFile("btnCSV"));
        Assert.StartsWith("Distributor,Outlet Code,Outlet,Item,Brand,Quantity,Value", csv);
        // The export quotes every field, the numbers included.
        Assert.Matches($"\"P137 Distributor {tag}\",\"{outlet}\",\"P137 Outlet {tag}\",\"P137 Item {tag}\",\"P137\",\"13(\\.0+)?\",\"25.00\"", csv);
    }

    [Fact]
    public async Task RefusesAFromDateAfterTheToDate()
    {
        using var browser = await Report();
        // The dates are one day apart in the wrong order, so the page answers with its message
        // instead of a grid.
        Assert.Contains("From Date Must be less than To Date.", await browser.Post("btnGo", ("txtFromDate", "02-Mar-2031"), ("txtToDate", "01-Mar-2031")));
    }
}
