/*
 * Each test seeds its own rows under random ids, opens a report screen as the admin, posts the
 * screen's fields and checks the HTML, an exported file or the report viewer page the screen links
 * to. The last six digits of an id tag every seeded name, so rows from earlier runs cannot match.
 * Three tests map the admin to a fresh area so that area's stockist is offered, and remove only
 * that mapping at the end. Two browsers in one test show that one user's export file is kept apart
 * from another user's.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 280, the rest: Shortage Report (Reports 4610, 280's ShortageReport.aspx) and Sales
// Details (Reports 4611).
public class Part280cTests
{
    /// <summary>
    /// The user id that the tests map to each new area, make the parent of the salesman and put on
    /// the distributor's division link, so the seeded rows show for the admin on the screens that
    /// AdminOnScreen opens.
    /// </summary>
    const string Admin = "000000000000001";
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    /// <summary>
    /// A random number from 1000000 up to int.MaxValue, left-padded with zeros to 15 characters;
    /// for example 000000123456789, whose last six characters 456789 become the tag.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A stockist's item ordered in March (40 cartons; a later order of 99 is out of the period) and 15 dispatched: the
    // report shows it pending 25, with the kilograms from its unit weight, and its export holds the row.
    [Fact]
    public async Task ShortageReportShowsTheStockistsOrderedDispatchedAndPendingItems()
    {
        string area = NewId(), dist = NewId(), item = NewId(), tag = dist[^6..];
        // The area is its own parent. Three fresh ids key the March order, the April order and the
        // dispatch. The April order of 99 falls outside the period that is posted later.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0);" +
            "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p3, @p4, @p0, 1);" +
            "INSERT INTO PItem (ItemId, Item, UnitWeight) VALUES (@p5, @p6, 2.5);" +
            "INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate) VALUES (@p7, @p3, '2005-03-10'), (@p8, @p3, '2005-04-02');" +
            "INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty, Date) VALUES (@p7, @p5, 40, '2005-03-10'), (@p8, @p5, 99, '2005-04-02');" +
            "INSERT INTO DispatchMaster (Id, DistributorId, Date) VALUES (@p9, @p3, '2005-03-20');" +
            "INSERT INTO DispatchDetails (OrderId, ItemId, Qty) VALUES (@p9, @p5, 15)",
            area, "280c Area " + tag, Admin, dist, "280c Stockist " + tag, item, "280c Item " + tag, NewId(), NewId(), NewId());
        // Only the area mapping is deleted at the end; the stockist, item, orders and dispatch
        // stay, kept apart by their random ids.
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4610.000", "ShortageReport.aspx");
            Assert.Contains(">280c Stockist " + tag + "</option>", browser.Html);
            // The period goes in the fields lblFromDt and lblToDt, under those names as they
            // stand.
            var page = await browser.Post("btnGenerate", ("ddlDistributor", dist), ("lblFromDt", "01-Mar-2005"), ("lblToDt", "31-Mar-2005"));
            // Row 1 holds ordered 40, dispatched 15, dispatched weight 15 × 2.5 = 37.5, pending 40
            // − 15 = 25 and pending weight 25 × 2.5 = 62.5; the optional zeros allow the numbers
            // to be printed with decimals.
            Assert.Matches("<td>1</td><td align=left>280c Item " + tag + "</td><td>40(\\.0+)?</td><td>15(\\.0+)?</td><td>37\\.50*</td><td>25(\\.0+)?</td><td>62\\.50*</td>", page);
            // The export response opens the file through a window.open call, and the first quoted
            // argument is the file name.
            var file = Regex.Match(await browser.Post("btnExportExcel", ("ddlDistributor", dist), ("lblFromDt", "01-Mar-2005"), ("lblToDt", "31-Mar-2005")),
                "window.open\\('([^']+)'").Groups[1].Value;
            // The name is ShortageReport_, 32 lowercase hex characters and .xls, so two exports
            // get different names.
            Assert.Matches("^ShortageReport_[0-9a-f]{32}\\.xls$", file);
            Assert.Contains("280c Item " + tag, Browser.FileText(await browser.Download(file)));
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }

    // Two users export a stockist's Shortage Report one after the other, each of another month: the first one's export
    // still holds its own month's order, not the second's.
    [Fact]
    public async Task ShortageReportExportsOfTwoUsersKeepEachOnesReport()
    {
        // The march and april ids key the two orders and also serve as each order's item id, so
        // the downloaded text can be searched for the id of the month it should hold.
        string area = NewId(), dist = NewId(), march = NewId(), april = NewId(), tag = dist[^6..];
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0);" +
            "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p3, @p4, @p0, 1);" +
            "INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate) VALUES (@p5, @p3, '2006-03-10'), (@p6, @p3, '2006-04-02');" +
            "INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty, Date) VALUES (@p5, @p5, 40, '2006-03-10'), (@p6, @p6, 99, '2006-04-02')",
            area, "280c Area " + tag, Admin, dist, "280c Stockist " + tag, march, april);
        try
        {
            // Posts Generate and then Export for one user with the same stockist and period, and
            // returns the file name from the window.open call in the export response.
            async Task<string> Export(Browser user, string from, string to)
            {
                await user.Post("btnGenerate", ("ddlDistributor", dist), ("lblFromDt", from), ("lblToDt", to));
                return Regex.Match(await user.Post("btnExportExcel", ("ddlDistributor", dist), ("lblFromDt", from), ("lblToDt", to)), "window.open\\('([^']+)'").Groups[1].Value;
            }
            // Two separate sessions on one screen stand for the two users.
            using var first = await Browser.AdminOnScreen("35.000", "4610.000", "ShortageReport.aspx");
            using var second = await Browser.AdminOnScreen("35.000", "4610.000", "ShortageReport.aspx");
            // The first user exports before the second user and reads the file only afterwards, so
            // a file shared by both would hold April's order instead of March's.
            var file = await Export(first, "01-Mar-2006", "31-Mar-2006");
            await Export(second, "01-Apr-2006", "30-Apr-2006");
            var text = Browser.FileText(await first.Download(file));
            Assert.Contains(march, text);
            Assert.DoesNotContain(april, text);
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }

    // A salesman under the admin sold 7 and then 3 of an item to a customer of the chosen area on two days of the period:
    // each day has its pair of columns, the voucher's remark closes the row, and a TOTAL row follows.
    [Fact]
    public async Task SalesDetailsShowsTheSalesmansSalesDayByDayWithTheRemark()
    {
        // The three sales share one voucher number, so the single SalesAdditionalDetails row gives
        // every sale the salesman and the remark. The 500 sold on 9 May falls after the 3 May end
        // of the period.
        string area = NewId(), dist = NewId(), salesman = NewId(), cust = NewId(), item = NewId(), tag = dist[^6..];
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0);" +
            "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0);" +
            "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p5, @p6, 2, 1);" +
            "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p5, @p2);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId) VALUES (@p7, @p4, @p3, @p0);" +
            "INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@p8, @p9, @p0);" +
            "INSERT INTO PItem (ItemId, Item) VALUES (@p10, @p11);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, Value) VALUES " +
            "(@p7, @p12, '2006-05-02', @p8, @p10, 7, 70), (@p7, @p12, '2006-05-03', @p8, @p10, 3, 30), (@p7, @p12, '2006-05-09', @p8, @p10, 500, 5000);" +
            "INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, SalesRepId, Remark) VALUES (@p7, @p12, @p5, @p13)",
            area, "280c Area " + tag, Admin, "E" + tag, "280c Stockist " + tag, salesman, "280c Salesman " + tag, dist,
            cust, "280c Shop " + tag, item, "280c Soap " + tag, "SD" + tag, "280c remark " + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4611.000", "SalesDetails.aspx");
            Assert.Contains(">280c Salesman " + tag + "</option>", browser.Html);
            // The distributor is offered by name with its ERP code in brackets.
            Assert.Contains(">280c Stockist " + tag + " (E" + tag + ")</option>", browser.Html);
            var page = await browser.Post("btnGenerate", ("ddlSalesMan", salesman), ("cmbDistributor", dist),
                ("lblFromDt", "01-May-2006"), ("lblToDt", "03-May-2006"), ("txtAreaID", area), ("txtAreaName", "280c Area " + tag));
            // Day headers show the date in the form 02 May 2006.
            Assert.Contains("<FONT face=\"Book Antiqua\" size=\"2\">02 May 2006</FONT></TD>", page);
            // From 1 to 3 May the row holds a quantity and value pair for each day: 0 and 0 on 1
            // May, 7 and 70 on 2 May, 3 and 30 on 3 May, and then the remark.
            Assert.Matches("<td align=left>280c Salesman " + tag + "</td><td align=left>280c Shop " + tag + "</td><td align=left>280c Stockist " + tag
                + "</td><td align=left>280c Soap " + tag + "</td>(<td align=right>0(\\.0+)?</td>){2}<td align=right>7(\\.0+)?</td><td align=right>70(\\.0+)?</td>"
                + "<td align=right>3(\\.0+)?</td><td align=right>30(\\.0+)?</td><td align=left>280c remark " + tag + "</td>", page);
            Assert.Matches("<td align=left  bgcolor='#CCCCCC'><b>TOTAL</b></td>", page);
            // Rules out the 9 May sale, whose quantity 500 and value 5000 both start with 500.
            Assert.DoesNotContain(">500", page);
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1; DELETE FROM OrganizationTree WHERE UserId = @p2", Admin, area, salesman);
        }
    }

    // A distributor of the admin's counted 10 of an item of a new division on 5 Jan and 25 on 20 Jan, and 40 of an item of
    // another division: the stock as on 15 Jan, by division, filtered to the first division, is 10 in the report viewer
    // that the page opens, and the other division is left out.
    [Fact]
    public async Task StockAnalysisShowsTheStockAsOnTheDateByDivision()
    {
        // Both items share one name, so only the division names tell their rows apart; 40 of the
        // second division's item are counted on 5 Jan.
        string dist = NewId(), item = NewId(), other = NewId(), division = NewId(), division2 = NewId(), tag = dist[^6..];
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p2, @p3);" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p2, 'DIVISION', @p6, @p6), (@p8, 'DIVISION', @p9, @p9);" +
            "INSERT INTO BranchDivisionItem (BranchId, DivisionId, ItemId) VALUES (@p0, @p2, @p4), (@p0, @p8, @p7);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p4, @p5, @p2, @p6), (@p7, @p5, @p8, @p9);" +
            "INSERT INTO ClosingStock (DistributorId, ItemId, ClosingAsOnDate, ClosingStock) VALUES (@p0, @p4, '2007-01-05', 10), (@p0, @p4, '2007-01-20', 25), (@p0, @p7, '2007-01-05', 40)",
            dist, "280c Dist " + tag, division, Admin, item, "280c Item " + tag, "280c Division " + tag, other, division2, "280c Other " + tag);

        using var browser = await Browser.AdminOnScreen("35.000", "4612.000", "StockAnalysis.aspx");
        Assert.Contains("<option value=\"DIVISION\">Division</option>", browser.Html);
        // The steps follow the page. Division is added to the rows. It is then picked as the
        // criterion, which fills the value list with divisions. The new division is added as the
        // filter, and Generate is posted last, on the button name btnGenrate as it stands.
        await browser.Post("btnAddRows", ("lstGroup", "DIVISION"));
        Assert.Contains(">280c Division " + tag + "</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "DIVISION")));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "DIVISION"), ("ddlValue", division));
        // As on 15 Jan the latest count is the 10 of 5 Jan, because the 25 is dated 20 Jan.
        var page = await browser.Post("btnGenrate", ("txtFromDate", "15-Jan-2007"), ("ddlCriteria", "DIVISION"));
        // Generate answers with a link to Test.aspx carrying an ID; the ID must be found before
        // the viewer page can be opened.
        var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);
        page = await browser.Open("Test.aspx?ID=" + id);
        Assert.Matches("<td[^>]*>280c Division " + tag + "</td><td[^>]*>10(\\.0+)?</td>", page);
        Assert.DoesNotContain("280c Other " + tag, page);
    }

    // A date that is no date is refused with the page's message.
    [Fact]
    public async Task StockAnalysisRefusesADateThatIsNoDate()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4612.000", "StockAnalysis.aspx");
        await browser.Post("btnAddRows", ("lstGroup", "DIVISION"));
        // 31 February does not exist, so the date is refused even though it has the right
        // dd-MMM-yyyy shape.
        Assert.Contains("Invalid Date, Enter date in 'dd-MMM-yyyy' format", await browser.Post("btnGenrate", ("txtFromDate", "31-Feb-2007")));
    }
}
