using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 310: Audit Log Report (Reports 4870; 324_part's copy of the page is the one built): a user's login sessions
// (AuditTrail) with the number of changes made in each, then each change (AuditLog), between two dates and by IP
// address (prFetchAuditLogReport), exported through the popup's file; a To Date before the From Date is refused.
public class Part310Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task ShowsTheUsersSessionsAndChangesAndExportsThem()
    {
        string user = Id15(), tag = user.Substring(7), ip = "10.3." + tag;
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // A type 6 user, whom the administrator's list holds; two sessions today, one from another address.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 6, 1);" +
            " INSERT INTO AuditTrail (SessionId, UserId, LoginDateTime, IPAddress) VALUES (@p2, @p0, @p4, @p3), (@p5, @p0, @p4, '192.0.2.1');" +
            " INSERT INTO AuditLog (SessionId, UserId, LogOfChanges, TimeOfChanges) VALUES (@p2, @p0, @p6, @p4), (@p2, @p0, @p7, @p4), (@p5, @p0, 'Other session', @p4)",
            user, "310 User " + tag, "S1" + tag, ip, today + " 09:30:00", "S2" + tag, "Inserted Route " + tag, "Updated Route " + tag);
        using var browser = await Browser.AdminOnScreen("35.000", "4870.000", "AuditLogReport.aspx");
        Assert.Contains($"<option value=\"{user}\">310 User {tag}</option>", browser.Html);
        var summary = await browser.Post("btnGo", ("ddlUserName", user), ("txtIpAddress", ip));
        Assert.Matches($"<td>310 User {tag}</td><td>{Regex.Escape(ip)}</td><td>{today} 09:30:00</td><td>2</td>", summary);
        Assert.DoesNotContain("192.0.2.1", summary);
        var detail = await browser.Post("btnDetailLog", ("ddlUserName", user), ("txtIpAddress", ip), ("radioButtonLog", "Detail"));
        Assert.Matches($"<td>1</td><td>310 User {tag}</td><td>{Regex.Escape(ip)}</td><td>{today} 09:30:00</td><td>Inserted Route {tag}</td>", detail);
        Assert.Contains($"Updated Route {tag}", detail);
        Assert.DoesNotContain("Other session", detail);
        var file = Browser.FileText(await browser.PostForPopupFile("Export", ("ddlUserName", user), ("txtIpAddress", ip), ("radioButtonLog", "Detail")));
        Assert.Contains($"Updated Route {tag}", file);
    }

    [Fact]
    public async Task AToDateBeforeTheFromDateIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4870.000", "AuditLogReport.aspx");
        var page = await browser.Post("btnGo", ("txtFromDate", "10-Mar-2024"), ("txtToDate", "05-Mar-2024"));
        Assert.Contains("To Date Should Be Greater Than Or Equal To From Date", page);
    }

    [Fact]
    public async Task AOneDateSearchAsksForBothDates()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4870.000", "AuditLogReport.aspx");
        Assert.Contains("Date Should not be blank.", await browser.Post("btnGo", ("txtFromDate", ""), ("txtToDate", "05-Mar-2024")));
    }
}
