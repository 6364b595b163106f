/*
 * Tests the audit log report, opened through the admin menu. The first two tests make a user whose
 * parent in OrganizationTree is the admin. They call prCreateMonthWiseTables, then insert rows
 * into the current month's SelsalixAuditLog table, whose name they derive from GETDATE. The tests
 * search by that user, operation and today's date, then check the listed rows and the exported
 * files. The last test checks that a date range longer than thirty days is refused.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 108: Selsalix Audit Log (Administration, 2080): the audit rows that the pages write to this month's
// SelsalixAuditLog_yyyymm (as 079's NewLink does on a relink), of the login's users, by user, operation and dates.
// The test makes a user under the admin and writes that user's rows as the pages do.
public class Part108Tests
{
    /// <summary>
    /// The admin is used as the test user's parent, and the page's user list must then offer that
    /// user.
    /// </summary>
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> Open()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('SelsalixAuditLog.aspx')", await browser.Post("Btn-2080.000"));
        await browser.Open("SelsalixAuditLog.aspx");
        return browser;
    }

    [Fact]
    public async Task SearchShowsTheChosenUsersAuditRowsOfTheOperation()
    {
        // The user id is the tag padded to 15 digits; for example, 1234567 becomes
        // 000000001234567.
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), user = tag.PadLeft(15, '0');
        // A Type 2 active user is written, linked under the admin.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)",
            user, "108 User " + tag, Admin);
        // The procedure is called with the log's base name before any insert into the month's
        // table.
        Sql("EXEC prCreateMonthWiseTables 'SelsalixAuditLog'");
        // CONVERT style 112 gives yyyymmdd, and varchar(6) cuts that to yyyymm, so rows go into
        // this month's table.
        var table = (string)Sql("SELECT 'SelsalixAuditLog_' + CONVERT(varchar(6), GETDATE(), 112)");
        string insert = "INSERT INTO " + table + " (UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId)" +
            " VALUES (@p0, @p1, GETDATE(), 'NewLink.aspx', '', @p2, @p3, @p4, '10.1.0.8', 's108')";
        // One Update row and one Delete row for the same user let the operation filter be checked.
        Sql(insert, user, "D108:" + tag, "Update", "Old108-" + tag, "New108-" + tag);
        Sql(insert, user, "X108:" + tag, "Delete", "Gone108-" + tag, "");

        using var browser = await Open();
        Assert.Contains($"<option value=\"{user}\">108 User {tag}</option>", browser.Html);
        // From and To are both today, in the dd-MMM-yyyy form the date boxes are given.
        string today = DateTime.Now.ToString("dd-MMM-yyyy");
        // Filtering on Update must show the Update row's master id and its before and after
        // values, but not the Delete row.
        var page = await browser.Post("btSearch", ("ddlSalesman", user), ("ddlActivity", "Update"), ("txtFromDate", today), ("txtToDate", today));
        Assert.Contains("108 User " + tag, page);
        Assert.Contains("D108:" + tag, page);
        Assert.Contains("Old108-" + tag, page);
        Assert.Contains("New108-" + tag, page);
        Assert.DoesNotContain("X108:" + tag, page);
        // The export answers with a window.open script; the regex captures the URL of the file
        // whose name contains _SelsalixAuditLogReport_, and the download is read as UTF-8.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExcel", ("cmbFormat", "HTML")), "window.open\\('([^']*_SelsalixAuditLogReport_[^']*)'").Groups[1].Value;
        Assert.Contains("New108-" + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));

        // With no operation chosen, the second search lists both rows, including their control
        // name.
        page = await browser.Post("btNewSearch", ("ddlSalesman", user), ("ddlActivity", ""), ("txtFromDate", today), ("txtToDate", today));
        Assert.Contains("NewLink.aspx", page);
        Assert.Contains("New108-" + tag, page);
        Assert.Contains("Gone108-" + tag, page);
    }

    [Fact]
    public async Task EachExportFormatOpensTheFileItWrote()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), user = tag.PadLeft(15, '0');
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)",
            user, "108 User " + tag, Admin);
        Sql("EXEC prCreateMonthWiseTables 'SelsalixAuditLog'");
        Sql("INSERT INTO " + (string)Sql("SELECT 'SelsalixAuditLog_' + CONVERT(varchar(6), GETDATE(), 112)") + " (UserId, MasterId, ChangeDateTime, ControlName," +
            " ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) VALUES (@p0, @p1, GETDATE(), 'NewLink.aspx', '', 'Update', 'Old', @p2, '10.1.0.8', 's108')",
            user, "E108:" + tag, "Exported108-" + tag);

        using var browser = await Open();
        string today = DateTime.Now.ToString("dd-MMM-yyyy");
        // A single search comes before all the exports, so every format is expected to carry the
        // searched row.
        await browser.Post("btSearch", ("ddlSalesman", user), ("ddlActivity", ""), ("txtFromDate", today), ("txtToDate", today));
        foreach (var format in new[] { "HTML", "Excel", "CSV", "Text" })
        {
            // This regex captures the first window.open URL whatever its file name, since each
            // format may name its file differently.
            var link = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExcel", ("cmbFormat", format)), "window.open\\('([^']*)'").Groups[1].Value;
            Assert.Contains("Exported108-" + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(link)));
        }
    }

    [Fact]
    public async Task DatesMoreThanThirtyDaysApartAreRefused()
    {
        using var browser = await Open();
        // A From date 40 days back with To today exceeds the 30-day limit, even though no user or
        // operation is posted.
        var page = await browser.Post("btSearch", ("txtFromDate", DateTime.Now.AddDays(-40).ToString("dd-MMM-yyyy")), ("txtToDate", DateTime.Now.ToString("dd-MMM-yyyy")));
        Assert.Contains("The difference between the From and ToDate is not more than 30 days", page);
    }
}
