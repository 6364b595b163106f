/*
 * Seeds two NOCs of the current quarter for a fresh region and business unit, with matching
 * Tracker_10 rows, then opens the NOC Summary Report from the menu. Open makes these rows, checks
 * that the region and business unit are offered, and returns the browser. One test checks the
 * region's row of counts and sums and the exported file. The other picks no quarter and expects a
 * refusal.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 098: NOC Summary Report (NOCSummaryReport.aspx, Reports, 1980): the NOCs of a quarter (077's screen answers them)
// by region and business unit. The NOC rows and the distributors' tracker (Tracker_10) are written as Part077Tests does.
public class Part098Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // This quarter's end month, as the page's period list holds it, and the NOC_Qtr the NOCs carry.
    static readonly string Month = new[] { "MAR", "JUN", "SEP", "DEC" }[(DateTime.Now.Month - 1) / 3];

    static async Task<Browser> Open(string tag)
    {
        // The quarter is written as the end month, a dash and the year.
        string region = "R098" + tag, bu = "BU098" + tag, qtr = Month + "-" + DateTime.Now.Year;
        // COUNT(*) comes back as an int, and the table is created only when no table of that name
        // exists.
        if (Run("SELECT COUNT(*) FROM sys.tables WHERE name = 'Tracker_10'") is int n && n == 0)
            Run("CREATE TABLE Tracker_10 (ID int, [ECC code] varchar(50), [Name of the RDS] varchar(200), Region varchar(50), [Business unit] varchar(100), [Claim Type] varchar(50), ASM varchar(100), BM varchar(100), RCM varchar(100), IsDelete bit)");
        for (int i = 0; i < 2; i++)
        {
            string erp = "E098" + tag + i;
            Run("INSERT INTO Tracker_10 (ID, [ECC code], [Name of the RDS], Region, [Business unit], IsDelete) VALUES (1, @Erp, @Erp, @Region, @Bu, 0)", ("@Erp", erp), ("@Region", region), ("@Bu", bu));
            // The first NOC is answered at all three stages: 1000, with 600 approved, 150 deducted
            // and 250 pending. The second is unanswered: 500, all of it pending.
            Run("INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID, IsDistributorReplyNOC, IsClaimCoordinatorReplyNOC, IsApproverReplyNOC, Amount, ApprovedAmount, DeductionAmount, PendingAmount) " +
                "VALUES (@Erp, @Erp, @Bu, @Qtr, GETDATE(), '000000000000001', @Replied, @Replied, @Replied, @Amount, @Approved, @Deduction, @Pending)",
                ("@Erp", erp), ("@Bu", bu), ("@Qtr", qtr), ("@Replied", i == 0), ("@Amount", i == 0 ? 1000 : 500),
                ("@Approved", i == 0 ? 600 : 0), ("@Deduction", i == 0 ? 150 : 0), ("@Pending", i == 0 ? 250 : 500));
        }

        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('NOCSummaryReport.aspx')", await browser.Post("Btn-1980.000"));
        var page = await browser.Open("NOCSummaryReport.aspx");
        Assert.Contains($"<option value=\"{region}\">{region}</option>", page);
        Assert.Contains($"<option value=\"{bu}\">{bu}</option>", page);
        return browser;
    }

    [Fact]
    public async Task TheQuartersNocsAreCountedAndSummedByRegionAndBusinessUnit()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        using var browser = await Open(tag);
        var page = await browser.Post("btnGo", ("lstRegion", "R098" + tag), ("ddlFyear", DateTime.Now.Year.ToString()), ("ddlPeriod", Month));
        string right = "<td style=\"text-align:right\">";
        // Two NOCs, one answered and one not, give the counts 2 and 1. The sums are 1000 + 500 =
        // 1500, then 600, then 150, then 250 + 500 = 750.
        Assert.Contains($"<td>R098{tag}</td><td>BU098{tag}</td>{right}2</td>{right}1</td><td style=\"background-color: Red; font-weight: bold; color: White;text-align:right\">1</td>" +
            $"{right}1</td>{right}1</td>{right}1500</td>{right}600</td>{right}150</td>{right}750</td>", page);

        // The export button's reply opens the file by script, and the regex takes its path from
        // the window.open call.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExport"), "window.open\\('([^']*_NOCSummary_[^']*)'").Groups[1].Value;
        Assert.Contains("BU098" + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task ReportWithoutAQuarterIsRefused()
    {
        using var browser = await Open(Random.Shared.Next(1000000, int.MaxValue).ToString());
        // 'Select Qtr' is the period list's prompt; with it the report table is not drawn.
        var page = await browser.Post("btnGo", ("ddlFyear", DateTime.Now.Year.ToString()), ("ddlPeriod", "Select Qtr"));
        Assert.Contains("Please select fyear", page);
        Assert.DoesNotContain("TableHeaderOfNOCSummary", page);
    }
}
