using System;
using System.Threading.Tasks;
using Xunit;

// Part 172: Attendance Report (Reports, 3810; AttendanceReport.aspx, 294's pridaTia.AttendanceReport): each day of a month of the
// admin's salesmen, present on a day they took an order (prAttendance). The list holds the salesmen active in the mobile app.
// The test makes the salesman, under the admin and active in the mobile app, and his orders.
public class Part172Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('AttendanceReport.aspx')", await browser.Post("Btn-3810.000"));
        await browser.Open("AttendanceReport.aspx");
        return browser;
    }

    [Fact]
    public async Task GoShowsEachDayOfTheMonthAndTheExportsHoldIt()
    {
        int n = Random.Shared.Next(1000000, int.MaxValue / 2);
        string id = n.ToString().PadLeft(15, '0'), name = "P172 Salesman " + n;
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001');" +
            "INSERT INTO PUSER (UserId, Name, IsActive, Type) VALUES (@p0, @p1, 1, 2); INSERT INTO MobileAppUserActivation (UserId, IsActiveMobileUser) VALUES (@p0, 1);" +
            "INSERT INTO SelrarenOrderMaster (Id, UserId, CurrentDateTime) VALUES (@p2, @p0, '2026-02-03 10:00'), (@p2 + 1, @p0, '2026-02-03 16:30'), (@p2 + 2, @p0, '2026-02-05 11:00')",
            id, name, n);

        using var browser = await FromTheMenu();
        Assert.Contains("<option value=\"" + id + "\">" + name + "</option>", browser.Html);
        var page = await browser.Post("btnGo", ("txtFromDate", "Feb-2026"), ("lstUser", id));
        Assert.Contains("<td>" + name + "</td><td>03 Feb 2026</td><td>Tuesday</td><td>Present</td><td>2</td>", page);
        Assert.Contains("<td>" + name + "</td><td>04 Feb 2026</td><td>Wednesday</td><td>Absent</td><td>0</td>", page);
        Assert.Contains("<td>" + name + "</td><td>05 Feb 2026</td><td>Thursday</td><td>Present</td><td>1</td>", page);
        Assert.Contains("<td>" + name + "</td><td>28 Feb 2026</td>", page);
        Assert.DoesNotContain("01 Mar 2026", page);

        // The exports: Excel (the file that the page's popup opens), CSV and text (the response).
        foreach (var file in new[] { await browser.PostForPopupFile("btnExport", ("txtFromDate", "Feb-2026"), ("lstUser", id)),
                                     await browser.PostForFile("btnExportCSV", ("txtFromDate", "Feb-2026"), ("lstUser", id)),
                                     await browser.PostForFile("btnExportTxt", ("txtFromDate", "Feb-2026"), ("lstUser", id)) })
        {
            var text = Browser.FileText(file);
            Assert.Contains(name, text);
            Assert.Contains("03 Feb 2026", text);
            Assert.Contains("Present", text);
        }
    }

    [Fact]
    public async Task GoWithoutAMonthIsRefused()
    {
        using var browser = await FromTheMenu();
        var page = await browser.Post("btnGo", ("txtFromDate", ""));
        Assert.Contains("<span id=\"lblErrorMsg\">Please select date</span>", page);
        Assert.DoesNotContain("TableCell", page);
    }
}
