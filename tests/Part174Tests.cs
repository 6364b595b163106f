using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 174: Report Issue (Administration 3830; ReportIssue.aspx, class _ReportIssue) records an issue in tblReportIssue,
// with the file attached when it is a document or a picture (another kind is left out), and mails it to the one who
// raised it and to ERRORLOGMAILID through the mail server of the settings (stubs/smtp, which keeps each mail in
// SMTP_DATA); ./run.sh start sets SMTPPORTNO to the port it gives the server. A document or picture is saved under
// REPORTPATH and attached to the mail by that name.
public class Part174Tests
{
    static string Mail(string tag) => Directory.GetFiles(Environment.GetEnvironmentVariable("SMTP_DATA"), "*.eml").Select(File.ReadAllText)
        .Single(m => m.Contains("Raised By " + tag));

    [Fact]
    public async Task ReportIssueMailsAPdfAttached()
    {
        var tag = "P174 " + Random.Shared.Next(1000000, int.MaxValue);
        using var browser = await Browser.AdminOnScreen("60.000", "3830.000", "ReportIssue.aspx");
        var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 issue of " + tag);
        var page = await browser.PostFilesWithValues("btnSubmit",
            new[] { ("ddlType", "Data"), ("txtIssue", "Totals wrong " + tag), ("txtRName", tag), ("txtEmailId", "raiser@example.com"), ("txtPhno", "98450") },
            ("FileUpload1", "p174.pdf", pdf));
        Assert.Contains("Report issue raised successfully.", page);
        Assert.Equal("application/pdf", Db.Named("SELECT FileType FROM tblReportIssue WHERE ReportedBy = @Tag", new[] { ("@Tag", (object)tag) }));

        var mail = Mail(tag);
        Assert.Contains("p174.pdf", mail);
        Assert.Contains(Convert.ToBase64String(pdf), mail.Replace("\r\n", ""));
    }

    [Fact]
    public async Task ReportIssueKeepsAFileWhoseExtensionIsUpperCase()
    {
        var tag = "P174 " + Random.Shared.Next(1000000, int.MaxValue);
        using var browser = await Browser.AdminOnScreen("60.000", "3830.000", "ReportIssue.aspx");
        var page = await browser.PostFilesWithValues("btnSubmit",
            new[] { ("ddlType", "Data"), ("txtIssue", "Scan " + tag), ("txtRName", tag), ("txtEmailId", ""), ("txtPhno", "98450") },
            ("FileUpload1", "P174.PDF", Encoding.ASCII.GetBytes("%PDF-1.4 scan of " + tag)));
        Assert.Contains("Report issue raised successfully.", page);
        Assert.Equal("application/pdf", Db.Named("SELECT FileType FROM tblReportIssue WHERE ReportedBy = @Tag", new[] { ("@Tag", (object)tag) }));
        Assert.Contains("P174.PDF", Mail(tag));
    }

    [Fact]
    public async Task ReportIssueRecordsTheIssueAndMailsItLeavingOutAFileOfAnotherKind()
    {
        var tag = "P174 " + Random.Shared.Next(1000000, int.MaxValue);
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('ReportIssue.aspx')", await browser.Post("Btn-3830.000"));
        await browser.Open("ReportIssue.aspx");
        Assert.Contains("<option value=\"Data\">Data</option>", browser.Html);

        var page = await browser.PostFilesWithValues("btnSubmit",
            new[] { ("ddlType", "Data"), ("txtIssue", "Totals wrong " + tag), ("txtRName", tag), ("txtEmailId", "raiser@example.com"), ("txtPhno", "98450") },
            ("FileUpload1", "p174.txt", Encoding.ASCII.GetBytes("log of " + tag)));
        Assert.Contains("Report issue raised successfully.", page);

        Assert.Equal("Data|98450|none", Db.Named(
            "SELECT IssueType + '|' + PhoneNumber + '|' + ISNULL(FileType, 'none') FROM tblReportIssue WHERE ReportedBy = @Tag AND Details = @Details",
            new[] { ("@Tag", (object)tag), ("@Details", "Totals wrong " + tag) }));

        // The mail went to the raiser and the error log's address, with the issue and no attachment.
        var mail = Mail(tag);
        Assert.Contains("X-Receiver: raiser@example.com\r\nX-Receiver: support@example.com", mail);
        Assert.Contains("Subject: Issue(Data) on Sales and Distribution Raised By " + tag, mail);
        Assert.Contains("<p>Totals wrong " + tag + "</p>", mail);
        Assert.DoesNotContain("p174.txt", mail);
    }
}
