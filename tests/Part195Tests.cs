using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 195: Resend NOC Link (pridaTia.ResendNOCLink, page resendnoclink.aspx, Transactions 4081): the NOC distributors'
// template it hands out, filled in with a distributor, checked (Validate) and imported into the distributors' tracker
// (Tracker_10); the distributor is then offered for the link and previewed. A download without the template ticked is refused.
// Send Link (to the distributor) moves the distributor's NOC of this NOC quarter into history (prMoveNOCHistoryData) and
// has 204's NonObjectionCertificate open a fresh one (prGetNOCDistributorsList) and post the pending NOC mail
// (web/NOCMailFormat/PendingNOC.txt) to the mail API (stubs/assetservice's api/SendMail), which hands it to the mail
// server stand-in (stubs/smtp, each mail kept in SMTP_DATA).
public class Part195Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> OnScreen() => Browser.AdminOnScreen("45.000", "4081.000", "resendnoclink.aspx");

    [Fact]
    public async Task TheFilledTemplateIsImportedAndTheDistributorPreviewedForItsLink()
    {
        string ecc = "195" + Random.Shared.Next(1000000, int.MaxValue);
        using var browser = await OnScreen();
        var page = browser.Html;
        // The template is its one header row; Mono at times renders the page after it when Response.End does not stop it.
        string template = Browser.FileText(await browser.PostForFile("btnDownloadTemplate", ("chkNocTemplate", "on"))).Split('\n')[0];
        Assert.StartsWith("ECC code,BDI JDE Code,Name of the RDS,", template);
        browser.Back(browser.Url, page);
        // The template's 28 columns: the distributor, its region, business unit, mail and claim type, its claim
        // coordinator and his id, the rest empty, and the action.
        var row = new string[28];
        (row[0], row[2], row[3], row[4], row[5], row[6], row[7], row[8], row[27]) =
            (ecc, "195 Distributor " + ecc, "North", "BU195", "dist195@example.com", "SRA", "195 Coordinator", "195", "INSERT");
        var file = Encoding.UTF8.GetBytes(template.TrimEnd() + "\r\n" + string.Join(",", row) + "\r\n");

        page = await browser.PostFiles("btnValidate", ("fileUpload", "noc195.csv", file));
        Assert.Equal("Validation successful! Found 1 data rows ready for import.", Regex.Match(page, "id=\"lblMessage\"[^>]*>([^<]*)<").Groups[1].Value);
        page = await browser.PostFiles("btnImport");
        Assert.Contains("Import completed successfully! 1 records imported.", page);
        Assert.Equal("195 Distributor " + ecc + "|North|BU195|195 Coordinator", Run("SELECT [Name of the RDS] + '|' + Region + '|' + [Business unit] + '|' + [Claim Coordinator] FROM Tracker_10 WHERE [ECC code] = @p0", ecc));

        Assert.Contains($"<option value=\"{ecc}\">195 Distributor {ecc}</option>", page);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "resendNOC"));  // the Resend NOC Link tab
        page = await browser.PostSelected("btnPreview", "lstChannelPartner", ecc);
        Assert.Matches($"<td>{ecc}</td><td>(&nbsp;)?</td><td>195 Distributor {ecc}</td><td>North</td><td>BU195</td>", page);
    }

    [Fact]
    public async Task SendLinkMovesTheDistributorsNocToHistoryAndMailsHimTheLink()
    {
        string ecc = "195" + Random.Shared.Next(1000000, int.MaxValue), name = "195 Distributor " + ecc, mail = "noc" + ecc + "@example.com";
        int q = (DateTime.Now.Month - 1) / 3;  // the NOC quarter: the quarter before this one
        string qtr = q == 0 ? "Dec-" + (DateTime.Now.Year - 1) : new[] { "", "Mar-", "Jun-", "Sep-" }[q] + DateTime.Now.Year;
        Run("INSERT INTO Tracker_10 (ID, [ECC code], [Name of the RDS], Region, [Business unit], [Registered email id of CP], [Claim Type], [Claim Coordinator], [CC ID], [Claim Coordinator email ID], LASTEDITDATE, IsDelete) " +
            "VALUES (1, @p0, @p1, 'North', 'BU195', @p2, 'SRA', '195 Coordinator', '195', 'cc195@example.com', GETDATE(), 0)", ecc, name, mail);
        Run("INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, NOC_SendDatetime, IsDistributorReplyNOC, Amount) VALUES (@p0, @p1, 'BU195', @p2, DATEADD(day, -20, GETDATE()), 1, 500)", ecc, name, qtr);

        using var browser = await OnScreen();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "resendNOC"));
        Assert.Contains("Link sent successfully.", await browser.PostSelected("btnSendLink", "lstChannelPartner", ecc));

        Assert.Equal("500|1", Run("SELECT CAST(Amount AS varchar) + '|' + CAST(IsDistributorReplyNOC AS varchar) FROM NonObjectionCertificateMaster_History WHERE ERPCode = @p0", ecc));
        Assert.Equal("BU195|0|" + DateTime.Today.ToString("ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture), Run("SELECT Business + '|' + CAST(IsDistributorReplyNOC AS varchar) + '|' + FORMAT(NOC_SendDatetime, 'ddMMMyyyy') FROM NonObjectionCertificateMaster WHERE ERPCode = @p0", ecc));
        var sent = Directory.GetFiles(Environment.GetEnvironmentVariable("SMTP_DATA"), "*.eml").Select(File.ReadAllText).Single(m => m.Contains("X-Receiver: " + mail));
        Assert.Contains("X-Receiver: cc195@example.com", sent);
        Assert.Contains("NOC Intimation_" + ecc + "_" + name + "_", sent.Replace("\r\n ", " "));
        Assert.Matches("for the quarter " + qtr + " by " + DateTime.Today.AddDays(15).ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ": <a href='[^']*NonObjectionCertificateOfDistributor.aspx\\?Key=[^']+'>Click here</a>", sent);
        // The link opens 077's NOC screen on the distributor's fresh NOC.
        Assert.Contains(name, await browser.Open("NonObjectionCertificateOfDistributor.aspx?Key=" + Regex.Match(sent, "\\?Key=([^']+)'").Groups[1].Value));
    }

    // The link to the approver for a NOC that the approver and the claim coordinator replied to already is refused, and
    // the Resend NOC Link tab (where Send Link was pressed) tells so.
    [Fact]
    public async Task AnApproversLinkForAnAnsweredNocIsRefusedOnTheResendTab()
    {
        string ecc = "195" + Random.Shared.Next(1000000, int.MaxValue), name = "195 Distributor " + ecc;
        // The NOC quarter as the page names it: the last month of the quarter before this one, with yesterday's year.
        string qtr = new[] { "Dec-", "Mar-", "Jun-", "Sep-" }[(DateTime.Now.Month - 1) / 3] + DateTime.Now.AddDays(-1).Year;
        Run("INSERT INTO Tracker_10 (ID, [ECC code], [Name of the RDS], Region, [Business unit], LASTEDITDATE, IsDelete) VALUES (1, @p0, @p1, 'North', 'BU195', GETDATE(), 0)", ecc, name);
        Run("INSERT INTO NonObjectionCertificateMaster (ERPCode, Distributor, Business, NOC_Qtr, IsDistributorReplyNOC, IsClaimCoordinatorReplyNOC, IsApproverReplyNOC) VALUES (@p0, @p1, 'BU195', @p2, 1, 1, 1)", ecc, name, qtr);

        using var browser = await OnScreen();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "resendNOC"));
        var page = await browser.PostFilesWithValues("btnSendLink", new[] { ("lstChannelPartner", ecc), ("ddlLinkType", "2") });
        Assert.Equal("Already replied.", Regex.Match(page, "id=\"lblResendMessage\"[^>]*>([^<]*)<").Groups[1].Value);
    }

    // A file that is no CSV, picked by mistake, is refused before it is kept in the upload folder, and nothing is left to import.
    [Fact]
    public async Task AFileThatIsNoCsvIsRefusedAndNotKept()
    {
        string name = "noc195" + Random.Shared.Next(1000000, int.MaxValue) + ".xlsx";
        using var browser = await OnScreen();
        var page = await browser.PostFiles("btnValidate", ("fileUpload", name, Encoding.UTF8.GetBytes("ECC code\r\n195\r\n")));
        Assert.Equal("Please select a CSV file.", Regex.Match(page, "id=\"lblMessage\"[^>]*>([^<]*)<").Groups[1].Value);
        Assert.False(File.Exists(Path.Combine(Browser.SiteFolder(), "ManualExcelsheet", name)));
        Assert.Contains("No file available for import. Please validate again.", await browser.PostFiles("btnImport"));
    }

    [Fact]
    public async Task ADownloadWithoutTheTemplateTickedIsRefused()
    {
        using var browser = await OnScreen();
        Assert.Contains("Please check the NOC Template checkbox before downloading.", await browser.Post("btnDownloadTemplate"));
    }
}
