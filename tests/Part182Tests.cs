/*
 * Writes two distributors, each with a posted HistoricalSales month and a present Sales row, then
 * opens Historical Data Difference through the menu and generates the report for their branch.
 * Only the distributor whose quantity changed is expected, with its month, the posted and present
 * quantities and their difference. The export and the per-distributor filter are checked last.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 182's Historical Data Difference (Reports 3860): the months that HistoricalDataPosting posted whose sales or
// purchases have changed since. The test writes the posted and the present rows to the database stand-in.
public class Part182Tests
{
    /// <summary>
    /// Runs SQL with values bound by name; each pair gives a parameter name and its value.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task HistoricalDataDifferenceShowsThePostedMonthsThatChanged()
    {
        string branch = Id15(), changed = Id15(), same = Id15(), tag = changed[^6..];
        // First day of the month two months before the current one; the cut-off is that month's
        // last day, and the voucher falls on its fourth day.
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
        // changed went from 5 to 7, while same stayed at 4.
        foreach (var (dist, name, posted, now) in new[] { (changed, "182 Changed " + tag, 5m, 7m), (same, "182 Same " + tag, 4m, 4m) })
            Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, BranchId, Branch) VALUES (@D, @N, @N, @B, @BN);" +
                " INSERT INTO HistoricalCutOffDate (DistributorId, CutOffDate) VALUES (@D, @Cut);" +
                " INSERT INTO HistoricalSales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@D, 'V1', @Date, '1', @Posted);" +
                " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@D, 'V1', @Date, '1', @Now)",
                ("@D", dist), ("@N", name), ("@B", branch), ("@BN", "182 Branch " + tag), ("@Cut", month.AddMonths(1).AddDays(-1)),
                ("@Date", month.AddDays(3)), ("@Posted", posted), ("@Now", now));
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('HistoricalDataDifference.aspx')", await browser.Post("Btn-3860.000"));
        Assert.Contains("182 Branch " + tag, await browser.Open("HistoricalDataDifference.aspx"));
        var page = await browser.Post("btnGenerate", ("ddlBranch", branch));
        // Row of changed for that month's Sales: posted 5, present 7, difference 2; the optional
        // decimals allow renderings such as 5.00.
        Assert.Matches("182 Changed " + tag + "<.*?" + month.ToString("MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + "<.*?>Sales<.*?>5(\\.0*)?<.*?>7(\\.0*)?<.*?>2(\\.0*)?<", page);
        Assert.DoesNotContain("<td>182 Same " + tag, page);
        Assert.Contains("182 Changed " + tag, Browser.FileText(await browser.PostForPopupFile("btnExcel")));
        // Filtered to same alone, the report finds nothing changed.
        Assert.Contains("No Difference Found", await browser.Post("btnGenerate", ("ddlBranch", branch), ("ddlDistributor", same)));
    }
}
