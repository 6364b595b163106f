using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 106: NOC Details Report (NOCDetailsReport.aspx, Reports, 2060): the claims on the NOCs of a quarter (077's screen
// answers them), with the claim coordinator's and the commercial owner's replies; a row either of them has not answered
// is shown in red, and the total row comes last. The NOC rows, their claims and the distributors' tracker (Tracker_10)
// are written as Part077Tests and Part098Tests do.
public class Part106Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // This quarter's end month, as the page's period list holds it, and the NOC_Qtr the NOCs carry.
    static readonly string Month = new[] { "MAR", "JUN", "SEP", "DEC" }[(DateTime.Now.Month - 1) / 3];

    static async Task<Browser> Open(string tag)
    {
        string region = "R106" + tag, bu = "BU106" + tag, qtr = Month + "-" + DateTime.Now.Year;
        if (Run("SELECT COUNT(*) FROM sys.tables WHERE name = 'Tracker_10'") is int n && n == 0)
            Run("CREATE TABLE Tracker_10 (ID int, [ECC code] varchar(50), [Name of the RDS] varchar(200), Region varchar(50), [Business unit] varchar(100), [Claim Type] varchar(50), ASM varchar(100), BM varchar(100), RCM varchar(100), IsDelete bit)");
        for (int i = 0; i < 2; i++)
        {
            string erp = "E106" + tag + i, name = "Dist106" + tag + i;
            Run("INSERT INTO Tracker_10 (ID, [ECC code], [Name of the RDS], Region, [Business unit], IsDelete) VALUES (1, @Erp, @Name, @Region, @Bu, 0)", ("@Erp", erp), ("@Name", name), ("@Region", region), ("@Bu", bu));
            // The first NOC is answered by all; the second waits for the claim coordinator and the approver.
            var id = Run("INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID, IsDistributorReplyNOC, IsClaimCoordinatorReplyNOC, IsApproverReplyNOC) " +
                "VALUES (@Erp, @Name, @Bu, @Qtr, GETDATE(), '000000000000001', 1, @Replied, @Replied); SELECT MAX(Id) FROM NonObjectionCertificateMaster WHERE ERPCode = @Erp",
                ("@Erp", erp), ("@Name", name), ("@Bu", bu), ("@Qtr", qtr), ("@Replied", i == 0));
            Run("INSERT INTO NonObjectionCertificateDetails (NOCMasterId, ERPCode, Business, ClaimStatus, ClaimType, Party, ClaimAmount, ClaimAging, CNNO, ApprovedClaimAmount, DeductionClaimAmount, PendingClaimAmount) " +
                "VALUES (@Id, @Erp, @Bu, 'I have pending claims', 'SRA', 'Party106', @Amount, 'Current Quarter', @Cn, @Approved, @Deduction, @Pending)",
                ("@Id", id), ("@Erp", erp), ("@Bu", bu), ("@Amount", i == 0 ? 1000 : 500), ("@Cn", i == 0 ? "CN106" + tag : ""),
                ("@Approved", i == 0 ? 600 : 0), ("@Deduction", i == 0 ? 150 : 0), ("@Pending", i == 0 ? 250 : 500));
        }

        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('NOCDetailsReport.aspx')", await browser.Post("Btn-2060.000"));
        var page = await browser.Open("NOCDetailsReport.aspx");
        Assert.Contains($"<option value=\"{region}\">{region}</option>", page);
        Assert.Contains($"<option value=\"E106{tag}0\">Dist106{tag}0</option>", page);
        Assert.Contains("<option value=\"I have pending claims\">Pending</option>", page);
        return browser;
    }

    [Fact]
    public async Task TheQuartersClaimsAreListedWithTheUnansweredInRedAndATotal()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        using var browser = await Open(tag);
        var page = await browser.Post("btnGo", ("lstRegion", "R106" + tag), ("ddlFyear", DateTime.Now.Year.ToString()), ("ddlPeriod", Month));
        string right = "<td style=\"text-align:right\">", red = "<td style=\"background-color: White; font-weight: bold; color: Red;";
        Assert.Contains($"<td>R106{tag}</td><td>BU106{tag}</td><td>E106{tag}0</td><td>Dist106{tag}0</td><td>Administrator</td>", page);
        Assert.Contains($"{right}1000</td><td>Current Quarter</td><td>Yes</td><td>Yes</td><td>CN106{tag}</td>{right}600</td>{right}150</td>{right}250</td></tr>", page);
        Assert.Contains($"<td>E106{tag}1</td>{red}\">Dist106{tag}1</td>", page);  // the marked ECC code is shown plain
        Assert.Contains($"{red}text-align:right;\">500</td>{red}\">Current Quarter</td>{red}\">No</td>{red}\">No</td>", page);
        Assert.Contains($"<tr  class=\"TableCellGrandTotal\"><td></td><td>Total</td>", page);
        Assert.Contains($"{right}1500</td><td></td><td></td><td></td><td></td>{right}600</td>{right}150</td>{right}750</td></tr></table>", page);

        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExport"), "window.open\\('([^']*_NOCDetails_[^']*)'").Groups[1].Value;
        Assert.Contains("CN106" + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task ReportWithoutAQuarterIsRefused()
    {
        using var browser = await Open(Random.Shared.Next(1000000, int.MaxValue).ToString());
        var page = await browser.Post("btnGo", ("ddlFyear", DateTime.Now.Year.ToString()), ("ddlPeriod", "Select Qtr"));
        Assert.Contains("Please select fyear", page);
        Assert.DoesNotContain("TableHeaderOfNOC", page);
    }
}
