using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 077: No Objection Certificate (NonObjectionCertificateOfDistributor.aspx, Transactions, 1770). From the menu the
// approver (RCM_ID, the user logged in) picks a distributor whose NOC the distributor and the claim coordinator have
// answered, and replies with the credit note and deduction of each claim; the pending amount is what stays of the claim.
// The NOC rows come from the mail job (204's NonObjectionCertificateCL) and the distributor's reply, which are not
// reached from the start, and the distributors' tracker (Tracker_10) from a tracker setup screen not in yet: the test writes them.
public class Part077Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // A distributor with one claim of 1000 answered by the distributor and the claim coordinator; the page opened on it.
    static async Task<(Browser Browser, string Erp, int MasterId)> OpenNoc()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E077" + tag, name = "077 Dist " + tag;
        var now = DateTime.Now;
        int q = (now.Month - 1) / 3;  // the quarter before this one, as the page names it
        string qtr = q == 0 ? "Dec-" + (now.Year - 1) : new[] { "", "Mar-", "Jun-", "Sep-" }[q] + now.Year;
        if (Run("SELECT COUNT(*) FROM sys.tables WHERE name = 'Tracker_10'") is int n && n == 0)
            Run("CREATE TABLE Tracker_10 (ID int, [ECC code] varchar(50), [Name of the RDS] varchar(200), Region varchar(50), [Business unit] varchar(100), [Claim Type] varchar(50), ASM varchar(100), BM varchar(100), RCM varchar(100), IsDelete bit)");
        Run("INSERT INTO Tracker_10 (ID, [ECC code], [Name of the RDS], Region, [Business unit], [Claim Type], ASM, BM, RCM, IsDelete) VALUES (1, @Erp, @Name, 'West', 'BU077', 'SRA', 'Asm077', 'Bm077', 'Rcm077', 0)",
            ("@Erp", erp), ("@Name", name));
        var id = Convert.ToInt32(Run("INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, RCM_ID, CC_ID, IsDistributorReplyNOC, NOC_SendDateTimeByDistributor, IsClaimCoordinatorReplyNOC, IsApproverReplyNOC, Amount) " +
            "VALUES (@Erp, @Name, 'BU077', @Qtr, DATEADD(day, -3, GETDATE()), '000000000000001', '000000000000001', 1, DATEADD(day, -2, GETDATE()), 1, 0, 1000); SELECT MAX(Id) FROM NonObjectionCertificateMaster WHERE ERPCode = @Erp",
            ("@Erp", erp), ("@Name", name), ("@Qtr", qtr)));
        Run("INSERT INTO NonObjectionCertificateDetails (NOCMasterId, ERPCode, Business, ClaimStatus, ClaimMonth, ClaimYear, ClaimType, Party, ClaimAmount, DistributorRemarks, ClaimAging, QualityOfNOC, PendingClaimAmount) " +
            "VALUES (@Id, @Erp, 'BU077', 'I have pending claims', 'January', @Year, 'SRA', 'Party 077', 1000, 'scheme', 'Previous Quarter', 'Bad NOC', 1000)",
            ("@Id", id), ("@Erp", erp), ("@Year", now.Year.ToString()));

        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('NonObjectionCertificateOfDistributor.aspx')", await browser.Post("Btn-1770.000"));
        Assert.Contains($"<option value=\"{erp}\">{name}</option>", await browser.Open("NonObjectionCertificateOfDistributor.aspx"));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", erp));
        Assert.Contains(name, page);
        Assert.Contains("value=\"1000\"", page);
        return (browser, erp, id);
    }

    static string Field(string html, string id) => Regex.Match(html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

    [Fact]
    public async Task ApproverRepliesWithCreditNoteAndDeductionAndThePendingAmountIsWhatStays()
    {
        var (browser, erp, id) = await OpenNoc();
        using (browser)
        {
            var html = browser.Html;
            var page = await browser.Post("btnSubmit", (Field(html, "txtCNNo"), "CN077"), (Field(html, "txtCNdate"), DateTime.Today.ToString("dd-MMM-yyyy")),
                (Field(html, "txtAmountnoc"), "600"), (Field(html, "txtDeductionAmount"), "150"), (Field(html, "txtRemarksReasonfordeduction"), "short supply"));
            Assert.Contains("NOC approved successfully by approver", page);
            Assert.Equal(250.0, Convert.ToDouble(Run("SELECT PendingClaimAmount FROM NonObjectionCertificateDetails WHERE NOCMasterId = @Id", ("@Id", id))));
            Assert.Equal("600|150|250|1", Run("SELECT CAST(ApprovedAmount AS varchar) + '|' + CAST(DeductionAmount AS varchar) + '|' + CAST(PendingAmount AS varchar) + '|' + CAST(IsApproverReplyNOC AS varchar) FROM NonObjectionCertificateMaster WHERE Id = @Id", ("@Id", id)));
        }
    }

    [Fact]
    public async Task ADeductionWithoutRemarksIsRefused()
    {
        var (browser, erp, id) = await OpenNoc();
        using (browser)
        {
            var html = browser.Html;
            var page = await browser.Post("btnSubmit", (Field(html, "txtCNNo"), "CN077"), (Field(html, "txtCNdate"), DateTime.Today.ToString("dd-MMM-yyyy")),
                (Field(html, "txtAmountnoc"), "600"), (Field(html, "txtDeductionAmount"), "150"));
            Assert.Contains("showAlert('Please update remarks column as there is deduction')", page);
            Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM NonObjectionCertificateMaster WHERE Id = @Id AND IsApproverReplyNOC = 1", ("@Id", id))));
        }
    }
}
