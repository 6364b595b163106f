/*
 * Tests the Scheme Closure Report with three cases: a full run comparing seeded invoices with
 * their scheme's slabs, a date the page cannot parse, and dates the wrong way round. Each test
 * calls AreaLevels.Restore before opening the page as the admin. The full run seeds everything in
 * one Sql batch and deletes its AreaUserRelevance row in finally, whether or not the asserts pass.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 258, Scheme Closure Report (Reports 4600): the invoices of a scheme of the admin's areas in the dates, each against
// the free quantity and discount its slab gives, for the division of its item (prInvoiceWiseSchemeClosureReport), a deviation flagged, shown and opened
// as the exported workbook; dates the wrong way refused.
public class Part258dTests
{
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task SchemeClosureReportShowsEachInvoiceAgainstItsSlab()
    {
        // Every name carries the random tag, so the flattened report rows match only this test's
        // data.
        string area = Id15(), dealer = Id15(), cust = Id15(), item = Id15(), div = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        int scheme = Random.Shared.Next(1000000, int.MaxValue);
        // Slab 1 (10 and more): 1 free and 5 per cent; slab 2 (50 and more): 6 free and 25 off. Invoice A (12, 1 free, 120)
        // reaches slab 1; B (60, 2 free, 600) slab 2 but bills 4 free too few (a deviation); C (3) reaches none.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p1, @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p2, @p3, @p1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p4, @p5);" +
            " INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate, Active) VALUES (@p6, @p7, @p1, '2032-01-01', '2032-01-31', 1);" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@p6, 1, 10, 1, 'P', 5), (@p6, 2, 50, 6, 'A', 25);" +
            " INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p6, 'ITEM', @p8);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES" +
            " (@p2, @p9, '2032-01-05', @p4, @p10, 12, 1, 10), (@p2, @p11, '2032-01-06', @p4, @p10, 60, 2, 10), (@p2, @p12, '2032-01-07', @p4, @p10, 3, 0, 10), (@p2, @p13, '2032-02-07', @p4, @p10, 70, 0, 10);" +
            " INSERT INTO AreaUserRelevance (SalesRepName, RegionId, StateId) VALUES (@p14, NULL, @p1); INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p10, @p15, @p16, @p17)",
            Admin, area, dealer, "258d Dealer " + tag, cust, "258d Outlet " + tag, scheme, "258d Scheme " + tag, "'" + item + "'",
            "A" + tag, item, "B" + tag, "C" + tag, "D" + tag, "258d Rep " + tag, "258d Item " + tag, div, "258d Division " + tag);
        // The finally block removes the rep row even when an assert or a page call throws.
        try
        {
            AreaLevels.Restore();  // the shipped levels back at SeqNo 2 to 5
            using var browser = await Browser.AdminOnScreen("35.000", "4600.000", "SchemeClosureReport.aspx");
            Assert.Contains($"<option value=\"{dealer}\">258d Dealer {tag}</option>", browser.Html);
            Assert.Contains($"<option value=\"{div}\">258d Division {tag}</option>", browser.Html);
            // Posting ddlDivision as __EVENTTARGET replays its change along with the dates. The
            // page then lists that division's schemes for the period as checkboxes.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDivision"), ("ddlDivision", div), ("txtFromDt", "2032-01-01"), ("txtToDt", "2032-01-31"));
            var box = Regex.Match(page, "name=\"(chkScheme\\$\\d+)\"[^>]*>\\s*<label[^>]*>258d Scheme " + tag + "<").Groups[1].Value;
            // An empty match means the scheme was not listed, so the test fails here rather than
            // posting a blank checkbox name.
            Assert.NotEqual("", box);
            page = await browser.Post("btnGo", (box, scheme.ToString()));
            // Images are turned into |flag| before other tags become bars, so a deviation's flag
            // survives as a cell of its own.
            var rows = Regex.Replace(Regex.Replace(page, "<img[^>]*>", "|flag|"), "<[^>]*>", "|");
            rows = Regex.Replace(rows, "(\\|\\s*)+", "|");
            // A shows 12 sold, 1 free and a value of 120, from 12 at 10, in slab 1. The slab gives
            // 1 free and a discount of 6.00, which is 5 per cent of 120, and the empty cell shows
            // no flag.
            Assert.Contains($"|258d Scheme {tag}|258d Dealer {tag}|A{tag}|05 Jan 2032|258d Outlet {tag}|12.00|1.00|120.00|1|1.00|6.00|&nbsp;|258d Rep {tag}|", rows);
            // B shows 60 sold, 2 free and a value of 600 in slab 2. The slab gives 6 free and 25
            // off, so B bills 4 free too few and carries the flag.
            Assert.Contains($"|B{tag}|06 Jan 2032|258d Outlet {tag}|60.00|2.00|600.00|2|6.00|25.00|flag|258d Rep {tag}|", rows);
            // C's 3 units reach no slab's lifting quantity.
            Assert.DoesNotContain("C" + tag, rows);
            // D is dated February, outside the chosen period.
            Assert.DoesNotContain("D" + tag, rows);
            // The export comes back as a file in the response and must hold B's invoice and the
            // rep.
            var file = Browser.FileText(await browser.PostForFile("btnExport"));
            Assert.Contains("B" + tag, file);
            Assert.Contains("258d Rep " + tag, file);
        }
        finally
        {
            // The rep row is keyed by its tagged name, since the insert returned no id.
            Sql("DELETE FROM AreaUserRelevance WHERE SalesRepName = @p0", "258d Rep " + tag);
        }
    }

    [Fact]
    public async Task SchemeClosureReportStaysUpOnADateItCannotRead()
    {
        AreaLevels.Restore();
        using var browser = await Browser.AdminOnScreen("35.000", "4600.000", "SchemeClosureReport.aspx");
        // The page answers with its form again, still holding btnGo, when the from date 2032-13-45
        // cannot be read.
        Assert.Contains("btnGo", await browser.Post("btnGo", ("txtFromDt", "2032-13-45"), ("txtToDt", "2032-01-31")));
    }

    [Fact]
    public async Task SchemeClosureReportRefusesDatesTheWrongWay()
    {
        AreaLevels.Restore();
        using var browser = await Browser.AdminOnScreen("35.000", "4600.000", "SchemeClosureReport.aspx");
        // The to-date box's postback goes in first with the reversed dates, so btnGo then runs
        // with them.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "txtToDt"), ("txtFromDt", "2032-02-01"), ("txtToDt", "2032-01-01"));
        Assert.Contains("From Date can not be greater than To Date", await browser.Post("btnGo"));
    }
}
