/*
 * Tests of the target-versus-achievement report screen. Each test writes its own outlets, item,
 * customer targets and sales through positional SQL, then opens the screen as the admin and drives
 * it by posting its buttons and fields in the order a user would. The generate postback answers
 * with a link to the report viewer, Test.aspx?ID=; the test takes that ID from the response and
 * opens the viewer to check the figures. The first test checks one outlet's target, sale and
 * achievement and then its Excel export. The second checks that Reset drops a criterion chosen
 * earlier.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 170: Target Vs Achievement (TargetVsAchievement.aspx, Reports 4010): the targets of customers, distributors or
// salesmen against their sales, in the rows and columns chosen, shown in 029's report viewer (Test.aspx?ID=). No page
// in the build writes customers' targets: the test does.
public class Part170TargetVsAchievementTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Random.Next excludes its upper bound, so the number has seven to ten digits; it is
    /// left-padded with zeros to 15 characters, so 1234567 becomes "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Every test in this class opens the same screen under the same menu group and screen ids.
    /// </summary>
    static Task<Browser> Screen() => Browser.AdminOnScreen("35.000", "4010.000", "TargetVsAchievement.aspx");

    // An outlet of the admin's with a target of 200 this month; it sold 50 this month and 7 a month before.
    [Fact]
    public async Task CustomersTargetAgainstItsSalesThisMonth()
    {
        // The last six characters of the customer id go into every name, so the assertions find
        // this run's rows among rows left by other runs.
        string customer = NewId(), item = NewId(), tag = customer[^6..];
        var today = DateTime.Today;
        // This is the year the financial year starts: from January to March it is last year. In
        // February of year Y, start is Y-1 and the target's Year column is "Y-1-Y"; from April it
        // is "Y-Y+1".
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        // The target of 200 is for the current month. The sale of 7 is dated a month back, so the
        // report is expected to count only the 50.
        Sql("INSERT INTO PCustomer (CustomerId, Party, ERPCode, Area, LicenceType, LicenceNo, IsActive) VALUES (@p0, @p1, @p2, 'A', 'L', '1', 1);" +
            "INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p0, '000000000000001');" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p3, @p4, @p3, @p5);" +
            "INSERT INTO CustomerTarget (CustomerId, BrandId, ItemId, Year, Month, Quantity) VALUES (@p0, @p3, @p3, @p6, @p7, 200);" +
            "INSERT INTO Sales (CustomerId, ItemId, VoucherDate, SaleQuantity) VALUES (@p0, @p3, @p8, 50), (@p0, @p3, @p9, 7)",
            customer, "170T Outlet " + tag, "C" + tag, item, "170T Item " + tag, "170T Brand " + tag, $"{start}-{start + 1}", today.Month,
            today, today.AddMonths(-1));

        using var browser = await Screen();
        // Generating before any row or column has been chosen is refused with this message.
        Assert.Contains("Please add single entry in Rows & Columns Listbox.", await browser.Post("btnGenrate"));
        await browser.Post("btnAddRows", ("lstGroup", "PARTY,PARTYCODE"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        // This post stands in for the criteria dropdown's auto-postback, which fills ddlValue for
        // PARTY; the customer can only be added as a value after it.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "PARTY"));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "PARTY"), ("ddlValue", customer));
        // rdoTarget picks the customers' targets rather than the distributors' or salesmen's.
        var report = await browser.Post("btnGenrate", ("ddlCriteria", "PARTY"), ("rdoTarget", "CUSTOMER"), ("rdoRowCol", "1"));
        // The criteria page's URL and HTML are kept so Back can return to them after the viewer
        // has been opened; if the response has no viewer link, the ID is empty and the next assert
        // fails.
        var (url, id) = (browser.Url, Regex.Match(report, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value);
        Assert.NotEqual("", id);
        var page = await browser.Open("Test.aspx?ID=" + id);
        Assert.Contains("TARGET OF : Party DETAILS AS : Columns", page);
        // The invariant culture gives the English month abbreviation on any machine, for a header
        // such as "Mar-" plus the year plus "-TARGET".
        Assert.Contains(today.ToString("MMM-yyyy", CultureInfo.InvariantCulture) + "-TARGET", page);
        // The target, achievement and percentage appear twice; with data in one month only, both
        // sets are the same: 200, 50, and 50/200×100 = 25.
        Assert.Matches(Browser.Cells("170T Outlet " + tag, "C" + tag, "200.000", "50.000", "25.000000", "200.000", "50.000", "25.000000"), page);
        // Back to the criteria, the same report exported to Excel, opened through the page's link.
        browser.Back(url, report);
        // btnBack leads from the generated report to the criteria, where the export button is.
        await browser.Post("btnBack");
        var file = Browser.FileText(await browser.PostForPopupFile("btnExportExcel", ("rdoTarget", "CUSTOMER"), ("rdoRowCol", "0")));
        // [\s\S]* also matches line breaks, so the outlet, the ACHIEVEMENT heading and the 50 may
        // be on different lines of the file.
        Assert.Matches("170T Outlet " + tag + "[\\s\\S]*ACHIEVEMENT[\\s\\S]*50", file);
    }

    // An outlet chosen as a criterion and then cleared by Reset filters the report no more: the other outlet is in it.
    [Fact]
    public async Task ResetClearsTheCriteriaOfTheReport()
    {
        // The tag comes from the second outlet, the one the last assert looks for.
        string first = NewId(), second = NewId(), item = NewId(), tag = second[^6..];
        var today = DateTime.Today;
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        // Both outlets belong to the same user and have a target this month (200 and 300) with a
        // sale today (50 and 60), so both would be in an unfiltered report.
        Sql("INSERT INTO PCustomer (CustomerId, Party, ERPCode, Area, LicenceType, LicenceNo, IsActive) VALUES (@p0, @p1, @p2, 'A', 'L', '1', 1), (@p3, @p4, @p5, 'A', 'L', '1', 1);" +
            "INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p0, '000000000000001'), (@p3, '000000000000001');" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p6, @p7, @p6, @p8);" +
            "INSERT INTO CustomerTarget (CustomerId, BrandId, ItemId, Year, Month, Quantity) VALUES (@p0, @p6, @p6, @p9, @p10, 200), (@p3, @p6, @p6, @p9, @p10, 300);" +
            "INSERT INTO Sales (CustomerId, ItemId, VoucherDate, SaleQuantity) VALUES (@p0, @p6, @p11, 50), (@p3, @p6, @p11, 60)",
            first, "170R First " + tag, "F" + tag, second, "170R Second " + tag, "S" + tag, item, "170R Item " + tag, "170R Brand " + tag,
            $"{start}-{start + 1}", today.Month, today);

        using var browser = await Screen();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "PARTY"));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "PARTY"), ("ddlValue", first));
        // Reset follows the first outlet's criterion, and rows and columns are chosen after it, so
        // the report is generated with whatever Reset left.
        await browser.Post("btnReset");
        await browser.Post("btnAddRows", ("lstGroup", "PARTY,PARTYCODE"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        var id = Regex.Match(await browser.Post("btnGenrate", ("rdoTarget", "CUSTOMER"), ("rdoRowCol", "1")), @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);
        // Only the first outlet was a criterion, so the second outlet is in the report only if
        // Reset cleared that filter.
        Assert.Contains("170R Second " + tag, await browser.Open("Test.aspx?ID=" + id));
    }
}
