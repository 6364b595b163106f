using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 284: Order Fullfilment (Reports 4640, 284_pridaTia's pridaTia.OrderFullfilment): the salesmen's orders of a
// period in the rows chosen, ordered against dispatched, shown in 029's report viewer or exported.
public class Part284Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A salesman's order due in March (2 cases of 12 and 6 bottles, 24 dispatched) and his order due in April, and
    // another salesman's March order: by salesman, filtered to the first, March shows 30 ordered, 24 dispatched, 6
    // pending, 80 %, in the report viewer and in the exported file; April's order and the other salesman stay out.
    [Fact]
    public async Task OrderFullfilmentShowsTheSalesmansOrderedAgainstDispatched()
    {
        string salesman = NewId(), other = NewId(), cust = NewId(), item = NewId(), tag = salesman[^6..];
        int order = Random.Shared.Next(1000000, int.MaxValue - 3);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1), (@p2, @p3, 2, 1);" +
            "INSERT INTO PCustomer (CustomerId, Party) VALUES (@p4, @p5);" +
            "INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p6, @p7, 12);" +
            "INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, ExpectedDeliveryDate, UserId) VALUES " +
            "(@p8, @p9, '2008-03-01', '2008-03-10', @p0), (@p8 + 1, @p9, '2008-03-20', '2008-04-15', @p0), (@p8 + 2, @p9, '2008-03-02', '2008-03-12', @p2);" +
            "INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, SmallDispatchQuanity) VALUES " +
            "(@p8, @p6, 2, 6, 24), (@p8 + 1, @p6, 10, 0, 0), (@p8 + 2, @p6, 1, 0, 0)",
            salesman, "284 Salesman " + tag, other, "284 Other " + tag, cust, "284 Shop " + tag, item, "284 Item " + tag, order, int.Parse(cust));

        using var browser = await Browser.AdminOnScreen("35.000", "4640.000", "OrderFullfilment.aspx");
        Assert.Contains("<option value=\"SALESMAN\">Salesman</option>", browser.Html);
        await browser.Post("btnAddRows", ("lstGroup", "SALESMAN"));
        Assert.Contains(">284 Salesman " + tag + "</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "SALESMAN")));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "SALESMAN"), ("ddlValue", salesman));
        // The same salesman again, and Add with no value chosen: the list keeps the one filter.
        await browser.Post("btnAddCriteria", ("ddlCriteria", "SALESMAN"), ("ddlValue", salesman));
        Assert.Single(Regex.Matches(await browser.Post("btnAddCriteria", ("ddlCriteria", "SALESMAN"), ("ddlValue", "Select Value")), ">Salesman:  284 Salesman " + tag + "<"));
        var page = await browser.Post("btnGenrate", ("txtFromDate", "01-Mar-2008"), ("txtToDate", "31-Mar-2008"), ("chkDispatchDate", "on"), ("ddlCriteria", "SALESMAN"));
        var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);
        var (url, html) = (browser.Url, browser.Html);
        var report = await browser.Open("Test.aspx?ID=" + id);
        const string row = "<td[^>]*>284 Salesman {0}</td><td[^>]*>30(\\.0+)?</td><td[^>]*>24(\\.0+)?</td><td[^>]*>6(\\.0+)?</td><td[^>]*>80(\\.0+)?</td>";
        Assert.Matches(string.Format(row, tag), report);
        Assert.DoesNotContain("284 Other " + tag, report);

        browser.Back(url, html);
        await browser.Post("btnBack");
        var file = Browser.FileText(await browser.PostForPopupFile("btnExportExcel", ("txtFromDate", "01-Mar-2008"), ("txtToDate", "31-Mar-2008"), ("chkDispatchDate", "on"), ("ddlCriteria", "SALESMAN")));
        Assert.Matches(string.Format(row, tag), file);
    }

    // Generate with no row chosen is refused with the page's message.
    [Fact]
    public async Task OrderFullfilmentRefusesAReportWithNoRows()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4640.000", "OrderFullfilment.aspx");
        Assert.Contains("Please add atleast single entry in Rows Listbox.", await browser.Post("btnGenrate", ("txtFromDate", "01-Mar-2008"), ("txtToDate", "31-Mar-2008")));
    }
}
