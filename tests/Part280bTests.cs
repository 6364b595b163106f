using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 280, second half: Manual Sales Master (Transactions 4530) and the rest of its screens.
public class Part280bTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Two entries keyed in by hand for a distributor, one inside the dates and one a day after them: the list shows the
    // first with its names, and its Excel export (ExportForm.aspx, opened as the page's popup) holds it.
    [Fact]
    public async Task ManualSalesMasterListsTheEntriesBetweenTheDates()
    {
        string dist = NewId(), cust = NewId(), item = NewId(), tag = dist[^6..];
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1);" +
            "INSERT INTO PCustomer (CustomerId, Party) VALUES (@p2, @p3);" +
            "INSERT INTO PItem (ItemId, Item) VALUES (@p4, @p5);" +
            "INSERT INTO ManualSalesEntry (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES " +
            "(@p0, @p6, '2003-02-14', @p2, @p4, 37), (@p0, @p7, '2003-02-16', @p2, @p4, 41)",
            dist, "280b Dist " + tag, cust, "280b Cust " + tag, item, "280b Item " + tag, "V" + tag, "W" + tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4530.000", "ManualSalesMaster.aspx");
        // The dates it opens with: last month's first and last days (December's of last year on a January day).
        var last = DateTime.Today.AddMonths(-1);
        string mon = last.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Contains($"value=\"1-{mon}-{last.Year}\"", browser.Html);
        Assert.Contains($"value=\"{DateTime.DaysInMonth(last.Year, last.Month)}-{mon}-{last.Year}\"", browser.Html);
        var list = await browser.Post("btnGo", ("txtFromDate", "10-Feb-2003"), ("txtToDate", "15-Feb-2003"));
        Assert.Matches("<td>280b Dist " + tag + "</td><td>V" + tag + "</td><td>14 Feb 2003</td><td>280b Cust " + tag + "</td><td>280b Item " + tag + "</td><td>37</td>", list);
        Assert.DoesNotContain("W" + tag, list);

        var url = browser.Url;
        var popup = Regex.Match(await browser.Post("Export", ("txtFromDate", "10-Feb-2003"), ("txtToDate", "15-Feb-2003")), "mywin.location.href=\"([^\"]+)\"").Groups[1].Value;
        Assert.StartsWith("ExportForm.aspx?filename=ManualSalesMaster.xls", popup);
        await browser.Open(popup);
        var file = Browser.FileText(await browser.PostForFile("Export"));
        Assert.Matches("280b Cust " + tag + "[\\s\\S]*37", file);
        Assert.DoesNotContain("W" + tag, file);
    }

    // 35 entries over two months, the list paged on to its third page (then to its last), then the dates narrowed to the
    // first month (two pages) and Selected Records pressed: the list shows that month's last page, not an invalid page.
    [Fact]
    public async Task SelectedRecordsAfterNarrowingTheDatesKeepsAValidPage()
    {
        string tag = NewId()[^6..];
        int year = Random.Shared.Next(1901, 1990);
        var rows = new System.Collections.Generic.List<string>();
        for (int n = 1; n <= 35; n++) rows.Add($"('{tag}-{n:00}', '{year}-{(n <= 20 ? 1 : 2):00}-{(n <= 20 ? n : n - 20):00}', {n})");
        Sql("INSERT INTO ManualSalesEntry (VoucherNumber, VoucherDate, SaleQuantity) VALUES " + string.Join(", ", rows));
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4530.000", "ManualSalesMaster.aspx");
            (string, string) from = ("txtFromDate", $"01-Jan-{year}"), to = ("txtToDate", $"28-Feb-{year}");
            await browser.Post("btnGo", from, to);
            await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "NEXT"), from, to);
            Assert.Contains($"<td>{tag}-21</td>", await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "NEXT"), from, to));
            var page = await browser.Post("btnSelectedRecord", from, ("txtToDate", $"31-Jan-{year}"));
            Assert.Contains($"<td>{tag}-20</td>", page);
            Assert.DoesNotContain($"<td>{tag}-21</td>", page);
            // The same from the last page.
            await browser.Post("btnGo", from, to);
            Assert.Contains($"<td>{tag}-35</td>", await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "LAST"), from, to));
            Assert.Contains($"<td>{tag}-20</td>", await browser.Post("btnSelectedRecord", from, ("txtToDate", $"31-Jan-{year}")));
        }
        finally
        {
            Sql("DELETE FROM ManualSalesEntry WHERE VoucherNumber LIKE @p0", tag + "-%");
        }
    }

    // A distributor's two linked items, one bought between the dates and one only after them: choosing the distributor
    // lists the first, with its boxes to key in each figure, and not the second.
    [Fact]
    public async Task ManualSalesStockListsTheDistributorsItemsBoughtInTheDates()
    {
        string dist = NewId(), item = NewId(), later = NewId(), tag = dist[^6..];
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 3, 1);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, UserId) VALUES (@p0, @p1, @p0);" +
            "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, OpeningStock) VALUES (@p0, @p2, @p3, @p4, 5), (@p0, @p5, @p6, @p7, 5);" +
            "INSERT INTO DISTRIBUTORSITEMMASTER (DistributorId, Code) VALUES (@p0, @p2), (@p0, @p5);" +
            "INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity) VALUES " +
            "(@p0, '2004-06-03', @p4, 12), (@p0, '2004-06-20', @p4, 30), (@p0, '2004-07-02', @p7, 500)",
            dist, "280b Stockist " + tag, "C" + tag, "280b Linked " + tag, item, "D" + tag, "280b Later " + tag, later);

        using var browser = await Browser.AdminOnScreen("45.000", "4532.000", "ManualSalesStock.aspx");
        Assert.Contains(">280b Stockist " + tag + "</option>", browser.Html);
        var grid = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSalesStock"), ("ddlSalesStock", dist),
            ("txtFromDate", "01-Jun-2004"), ("txtToDate", "30-Jun-2004"));
        Assert.Matches("<td>280b Linked " + tag + "</td><td><input type=\"text\" value=\"txtOS1\"", grid);
        Assert.DoesNotContain("280b Later " + tag, grid);
    }
}
