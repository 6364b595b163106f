/*
 * Seeds one item and two distributors of a fresh branch, each with four monthly purchases, then
 * drives the Distributorwise Quality Check Report through its purchase average view in a browser
 * session. The first test checks the averaged rows, the coloured row and the exported file. The
 * second posts the report with no unit and expects a refusal.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 095's Distributorwise Quality Check Report (Reports, 1958): the purchase average check, each distributor's
// purchases last month against its average over the three months before, on two distributors of a new branch.
public class Part095cTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Random numbers from 1000000 up make ids of 7 to 10 digits, so rows from earlier runs and
    /// other tests rarely share a branch.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static async Task<Browser> Open()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DistributorwiseQualityCheckReport.aspx')", await browser.Post("Btn-1958.000"));
        Assert.Contains("<option value=\"1\">Units</option>", await browser.Open("DistributorwiseQualityCheckReport.aspx"));
        Assert.Contains("Average Wise Report", await browser.Post("btnPurchaseAvg"));
        return browser;
    }

    // 90, 100 and 110 bought in the three months before last month (average 100); last month 150 (50% over: coloured)
    // and 110 (10%: within the 20% threshold).
    [Fact]
    public async Task LastMonthsPurchasesBeyondTheThresholdOfTheAverageAreColoured()
    {
        string branch = Tag(), item = Tag().PadLeft(15, '0');
        // Purchases fall on the 4th of each month, the 1st plus three days. In June they are 4
        // February, March and April (90, 100, 110) and 4 May, which holds last month's figure.
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@Id, @Id)", ("@Id", item));
        foreach (var (name, last) in new[] { ("A", 150), ("B", 110) })
        {
            string dist = Tag().PadLeft(15, '0');
            Run("INSERT INTO PDistributor (DistributorId, Distributor, BranchId, Branch) VALUES (@Id, @Name, @Branch, @Branch)",
                ("@Id", dist), ("@Name", "095c " + name + branch), ("@Branch", branch.PadLeft(15, '0')));
            foreach (var (ago, qty) in new[] { (4, 90), (3, 100), (2, 110), (1, last) })
                Run("INSERT INTO Purchases (DistributorId, ItemId, VoucherDate, PurchaseQuantity, FreeQuantity) VALUES (@Dist, @Item, @Date, @Qty, 5)",
                    ("@Dist", dist), ("@Item", item), ("@Date", month.AddMonths(-ago).AddDays(3)), ("@Qty", qty));
        }
        using var browser = await Open();
        // The branch list takes the plain number while the rows show the 15-character BranchId;
        // the threshold is a percentage.
        var page = await browser.Post("btnGo", ("lstBranch", int.Parse(branch).ToString()), ("ddlUOM", "1"), ("txtThreshold", "20"));
        Assert.Contains("No. Of Records: 2", page);
        // Averages of 100.00 and 150.00 show that the free quantity of 5 is left out; with it they
        // would read 105 and 155.
        Assert.Contains($"<td>1</td><td>{branch.PadLeft(15, '0')}</td><td>095c A{branch}</td><td>100.00</td><td style=\"background-color:#FFC7CE;\">150.00</td>", page);
        Assert.Contains($"<td>2</td><td>{branch.PadLeft(15, '0')}</td><td>095c B{branch}</td><td>100.00</td><td>110.00</td>", page);

        // The export is an image button, so it is posted as its x and y. The reply opens the file
        // by script, and the regex takes its path.
        page = await browser.Post("__EVENTARGUMENT", ("btnExport.x", "1"), ("btnExport.y", "1"));
        var file = System.Text.RegularExpressions.Regex.Match(page, "window.open\\('([^']*_AverageWisePurchaseReport_[^']*)'").Groups[1].Value;
        Assert.Contains("095c A" + branch, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    /// <summary>
    /// No unit is posted here, only the threshold.
    /// </summary>
    [Fact]
    public async Task ReportWithoutAUnitIsRefused()
    {
        using var browser = await Open();
        var page = await browser.Post("btnGo", ("txtThreshold", "20"));
        Assert.Contains("Please Select UOM", page);
        Assert.DoesNotContain("No. Of Records: ", page);
    }
}
