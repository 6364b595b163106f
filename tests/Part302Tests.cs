/*
 * Drives admin screens through Browser: each test seeds its rows with Sql and its files in the
 * site folder, then removes them in a finally block, so runs do not collide. Most tests open a
 * screen with AdminOnScreen using a menu code and a screen code. They then post a button, or an
 * auto-postback event given as __EVENTTARGET, with the form fields it needs, and match the
 * returned HTML or the exported file. Cells builds a pattern for adjacent table cells, and
 * PostBackOf finds the control that a grid link posts back through. AdminsDistributor and
 * RemoveDistributor work as a pair: the first gives an area mapped to the admin that holds an
 * active distributor, and the second deletes that distributor's sales, purchases and row, then the
 * area.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 302, the rest: Item Sub Group and Outlet Classification (Masters), TSM Productivity and Order Placed
// (Transactions), Weekly Report, Live Distributor Upload Status and Stock Sale Report (Reports), ESpirit Import Excel,
// Import One Distributor Differential and Import One Distributor IFI And Differential (Imports) from the menu, and
// UserCombo, where a user of type 1 lands after logging in. The tests write the areas, distributors, sales and files.
public class Part302Tests
{
    /// <summary>
    /// Id of the admin the screens run as. Areas mapped to it, and users placed under it, become
    /// visible on those screens.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// A random number of seven to ten digits, zero-padded to fifteen characters; 1234567 becomes
    /// 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Each value becomes a &lt;td&gt; with any attributes, whose escaped text may sit after
    /// whitespace and inside nested tags; cells are joined by optional whitespace. For example,
    /// Cells("1", "A") matches &lt;td&gt;1&lt;/td&gt;
    /// &lt;td&gt;&lt;span&gt;A&lt;/span&gt;&lt;/td&gt;. An empty value matches an empty cell, but
    /// not one holding &amp;nbsp;.
    /// </summary>
    static string Cells(params string[] values) => string.Join("\\s*", Array.ConvertAll(values, v => "<td[^>]*>(<[^>]*>)*\\s*" + Regex.Escape(v) + "(<[^>]*>)*</td>"));

    // The control of the page that a link posts back through (__doPostBack('name','')), in the row that holds the text.
    static string PostBackOf(string html, string rowText) =>
        Regex.Match(html.Substring(html.IndexOf(rowText)), @"__doPostBack\((?:&#39;|')([^&']+)").Groups[1].Value;

    // An area of the admin's (AreaParentList, UserAreaMapping) with an active distributor in it; the distributor's id.
    static (string area, string dist) AdminsDistributor(string tag)
    {
        // Two new ids on each call, so tests that use this helper never share an area or a
        // distributor.
        string area = NewId(), dist = NewId();
        // The area is its own parent and is mapped to the admin, which puts it among the admin's
        // areas.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, "P302 Area " + tag, Admin);
        // The ERP code is "E" followed by the tag, the form the later tests match in cells and
        // list text.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dist, "P302 Dist " + tag, "E" + tag, area);
        return (area, dist);
    }

    /// <summary>
    /// Callers first delete their own rows that refer to the distributor, such as file settings,
    /// links and files.
    /// </summary>
    static void RemoveDistributor(string area, string dist)
    {
        // Sales and purchases go before the distributor row itself.
        Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM Purchases WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0", dist);
        // The mapping goes before the area.
        Sql("DELETE FROM UserAreaMapping WHERE UserAreaId = @p0; DELETE FROM AreaParentList WHERE AreaId = @p0", area);
    }

    [Fact]
    public async Task ItemSubGroupsAreFoundByNameAndOpenForEditing()
    {
        // tag is the last eight of the id's fifteen digits.
        string id = NewId(), tag = id.Substring(7);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ITEMSUBGROUP', @p1, @p2)", id, "P302 SubGroup " + tag, "SG" + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4820.000", "ItemSubGroup.aspx");
            // The grid must hold the sub group's name and alias in adjacent cells.
            var page = await browser.Post("btSearch", ("txtBrandName", "P302 SubGroup " + tag));
            Assert.Matches(Cells("P302 SubGroup " + tag, "SG" + tag), page);
            // Export is posted with the same search text, and the file it opens is read as text.
            Assert.Contains("P302 SubGroup " + tag, Browser.FileText(await browser.PostForPopupFile("Export", ("txtBrandName", "P302 SubGroup " + tag))));
            // The row's link is followed by posting its __doPostBack control as __EVENTTARGET.
            page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", PostBackOf(page, "P302 SubGroup " + tag)));
            // The response must lead to AddNew with the ItemSubGroup group and this row's id.
            Assert.Contains("AddNew.aspx?Group=ItemSubGroup&ID=" + id, page);
        }
        finally
        {
            // Runs even when an assertion fails, so the row never outlives the test.
            Sql("DELETE FROM SubGroupMaster WHERE Id = @p0", id);
        }
    }

    // A search of three pages with its last page shown, then a smaller search of two: Selected Record shows a page of
    // the new search (its last) where the saved page index is past its pages.
    [Fact]
    public async Task ItemSubGroupSelectedRecordKeepsToTheNewSearchsPages()
    {
        // One prefix shared by all 45 names, so that both searches and the cleanup's LIKE find
        // only this test's rows.
        string name = "P302 Pg" + NewId().Substring(7);
        // Two parameters per row, an id and a name: 45 × 2 = 90.
        var values = new object[90];
        var rows = new string[45];
        // Rows 0 to 24 get " A" and rows 25 to 44 get " B", so the full search finds 45 rows and
        // the " A" search finds 25.
        for (int i = 0; i < 45; i++)
        {
            (values[2 * i], values[2 * i + 1]) = (NewId(), name + (i < 25 ? " A" : " B") + i.ToString("00"));
            // Row i uses @p(2i) and @p(2i+1); row 1, for example, is (@p2, 'ITEMSUBGROUP', @p3,
            // '').
            rows[i] = $"(@p{2 * i}, 'ITEMSUBGROUP', @p{2 * i + 1}, '')";
        }
        // A single INSERT carries all 45 rows and their 90 values.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES " + string.Join(", ", rows), values);
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4820.000", "ItemSubGroup.aspx");
            await browser.Post("btSearch", ("txtBrandName", name));
            // The navigator's LAST event shows the last page, which must hold B44, the last of the
            // names.
            Assert.Contains(name + " B44", await browser.Post("last", ("__EVENTTARGET", "DataGridNavigator1"), ("__EVENTARGUMENT", "LAST"), ("txtBrandName", name)));
            // A second search for the 25 A rows only.
            await browser.Post("btSearch", ("txtBrandName", name + " A"));
            // Refresh must show A24, the last A row, rather than a page past the end of the
            // smaller search.
            Assert.Contains(name + " A24", await browser.Post("btnSelectedRecord", ("txtBrandName", name + " A")));
        }
        finally
        {
            // The shared prefix removes all 45 rows at once.
            Sql("DELETE FROM SubGroupMaster WHERE Name LIKE @p0", name + "%");
        }
    }

    [Fact]
    public async Task OutletClassesAreFoundByAliasAndOpenForEditing()
    {
        // tag is the last eight of the id's fifteen digits.
        string id = NewId(), tag = id.Substring(7);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OUTLETCLASS', @p1, @p2)", id, "P302 Class " + tag, "OC" + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4821.000", "OutletClassification.aspx");
            // This screen searches by alias, through btnSearch.
            var page = await browser.Post("btnSearch", ("txtAlias", "OC" + tag));
            Assert.Matches(Cells("P302 Class " + tag, "OC" + tag), page);
            // The exported file must hold the alias that was searched for.
            Assert.Contains("OC" + tag, Browser.FileText(await browser.PostForPopupFile("Export", ("txtAlias", "OC" + tag))));
            // The row's link is followed by posting its __doPostBack control as __EVENTTARGET.
            page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", PostBackOf(page, "P302 Class " + tag)));
            // Editing opens AddNew with the OUTLETCLASS group and this row's id.
            Assert.Contains("AddNew.aspx?Group=OUTLETCLASS&ID=" + id, page);
        }
        finally
        {
            // Runs even when an assertion fails.
            Sql("DELETE FROM SubGroupMaster WHERE Id = @p0", id);
        }
    }

    [Fact]
    public async Task TsmProductivityIsSavedForTheMonthAndTooManyDaysAreRefused()
    {
        // dist is used only for the sale row that puts this year in the year list.
        string tsm = NewId(), dist = NewId(), tag = tsm.Substring(7);
        // month is the abbreviated month name in the current culture, and the test posts it as the
        // value of the month list; year has four digits.
        string month = DateTime.Today.ToString("MMM"), year = DateTime.Today.Year.ToString();
        // A type-2 user in TSMHIERARCHY under the admin; the screen must list this TSM by name.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)",
            tsm, "P302 TSM " + tag, Admin);
        // Last month's days, which this month's Update must leave alone.
        Sql("INSERT INTO TSMPRODUCTIVITY VALUES (@p0, @p1, 0, 0, 0, 5, 0, 0)", tsm, DateTime.Today.AddMonths(-1));
        // A sale of this year puts the year in the page's list of years.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'P302', GETDATE(), '', 1)", dist);
        try
        {
            // The screen sits under menu 45 with screen code 4822.
            using var browser = await Browser.AdminOnScreen("45.000", "4822.000", "TSMProductivity.aspx");
            Assert.Contains("P302 TSM " + tag, browser.Html);
            // The month list opens with the current month selected.
            Assert.Contains($"<option selected=\"selected\" value=\"{month}\">", browser.Html);  // this month, chosen when the page opens
            // Choosing the TSM posts back with this month and year; the page answers with a number
            // of days.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSMName"), ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", year));
            Assert.Contains(" days.", page);

            // 20 + 15 = 35 days exceeds any month's length, so Add is refused.
            page = await browser.Post("btnAdd", ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", year), ("txtMiscUnavail", "20"), ("txtPlanAdmin", "15"));
            Assert.Contains("Sum is greater than no of days.", page);
            // The check counts only this month's rows; last month's seeded row falls in another
            // month and is not counted.
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND MONTH(MonthYear) = @p1", tsm, DateTime.Today.Month));

            // 2 + 1 + 0 + 3 + 1 + 2 = 9 days fits within the month, so the row is inserted with 3
            // project days.
            page = await browser.Post("btnAdd", ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", year), ("txtMiscUnavail", "2"), ("txtPlanAdmin", "1"),
                ("txtGovtAdmin", "0"), ("txtProject", "3"), ("txtDaysSick", "1"), ("txtDaysTrainingDev", "2"));
            // The success message confirms the insert went through.
            Assert.Contains("Productivity information inserted successfully.", page);
            // PROJECTSDAYS holds the 3 posted as txtProject.
            Assert.Equal(3, Convert.ToInt32(Sql("SELECT PROJECTSDAYS FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND MONTH(MonthYear) = @p1", tsm, DateTime.Today.Month)));

            // Opened again, the TSM chosen shows this month's days; one changed and Update pressed.
            await browser.Open("TSMProductivity.aspx");
            // Choosing the TSM again after reopening must load this month's saved days.
            page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSMName"), ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", year));
            // The whole txtProject tag is taken, so its value can be checked whatever the order of
            // its attributes.
            var project = Regex.Match(page, "<input[^>]*name=\"txtProject\"[^>]*>").Value;
            Assert.Contains("value=\"3\"", project);
            // Of the day boxes, only txtProject is posted, now as 4.
            page = await browser.Post("btnUpdate", ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", year), ("txtProject", "4"));
            // The success message confirms the update went through.
            Assert.Contains("Productivity information updated successfully.", page);
            // This month's row now holds 4.
            Assert.Equal(4, Convert.ToInt32(Sql("SELECT PROJECTSDAYS FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND MONTH(MonthYear) = @p1", tsm, DateTime.Today.Month)));
            // Last month's row keeps its 5, so Update changed only the chosen month.
            Assert.Equal(5, Convert.ToInt32(Sql("SELECT PROJECTSDAYS FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND MONTH(MonthYear) = @p1", tsm, DateTime.Today.AddMonths(-1).Month)));
        }
        finally
        {
            // Deletes the productivity rows and the hierarchy and tree entries before the user
            // they refer to.
            Sql("DELETE FROM TSMPRODUCTIVITY WHERE TSMID = @p0; DELETE FROM TSMHIERARCHY WHERE TSMId = @p0; DELETE FROM OrganizationTree WHERE UserId = @p0; DELETE FROM UserMaster WHERE Id = @p0", tsm);
            // Removes the sale that put the year in the list.
            Sql("DELETE FROM Sales WHERE DistributorId = @p0", dist);
        }
    }

    [Fact]
    public async Task OrdersPlacedAreFoundByDistilleryAndDateAndDeleted()
    {
        // other is a second order of the same distillery on the next day; the date search must
        // leave it out, and Delete must leave it in place.
        string user = NewId(), distillery = NewId(), order = NewId(), other = NewId(), tag = order.Substring(7);
        // The distillery belongs to a type-5 user, and the distillery list must show that user's
        // name.
        Sql("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 5); INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p2, @p0)", user, "P302 Distillery " + tag, distillery);
        // OrderReceivedId is empty.
        Sql("INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date, Remarks) VALUES (@p0, '', @p1, '2031-03-05', @p2)", order, distillery, "P302 first " + tag);
        Sql("INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date, Remarks) VALUES (@p0, '', @p1, '2031-03-06', @p2)", other, distillery, "P302 second " + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4823.000", "OrderPlaced.aspx");
            Assert.Contains("P302 Distillery " + tag, browser.Html);
            // A date that is no date: the page stays, with no search run.
            Assert.DoesNotContain("P302 first " + tag, await browser.Post("btnSearch", ("ddlDistillery", distillery), ("txtDate", "31-Feb-2031")));
            // A valid date in dd-MMM-yyyy form runs the search.
            var page = await browser.Post("btnSearch", ("ddlDistillery", distillery), ("txtDate", "05-Mar-2031"));
            // The order was received from no distributor: its distributor's cell is empty.
            Assert.Matches(Cells("P302 Distillery " + tag) + "\\s*<td>(&nbsp;)?</td>\\s*" + Cells("05 Mar 2031", "P302 first " + tag), page);
            // The order of the next day is not shown.
            Assert.DoesNotContain("P302 second " + tag, page);

            // The row's checkbox name ends in ChkOrder after the grid's own prefix, so the name is
            // read from the page.
            var check = Regex.Match(page, "name=\"([^\"]*ChkOrder)\"").Groups[1].Value;
            // Delete is posted with the search fields again and the row's box set to on.
            await browser.Post("btnDelete", ("ddlDistillery", distillery), ("txtDate", "05-Mar-2031"), (check, "on"));
            // The checked order is gone.
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM OrderPlacedMaster WHERE Id = @p0", order));
            // The order of the next day is still there.
            Assert.Equal(1, Sql("SELECT COUNT(*) FROM OrderPlacedMaster WHERE Id = @p0", other));
        }
        finally
        {
            // Orders go before the distillery they belong to.
            Sql("DELETE FROM OrderPlacedMaster WHERE DistilleryId = @p0; DELETE FROM DistilleryMaster WHERE Id = @p0", distillery);
            // The user that owns the distillery goes last.
            Sql("DELETE FROM UserMaster WHERE Id = @p0", user);
        }
    }

    [Fact]
    public async Task WeeklyReportSumsTheWeeksSalesOfDealersAndInstitutionsAndExportsThem()
    {
        // inst is a customer of class Institution; the other sales have an empty CustomerId.
        string tag = NewId().Substring(7), item = NewId(), inst = NewId();
        var (area, dist) = AdminsDistributor(tag);
        // ItemMaster gives the name the report shows for the item.
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO PCustomer (CustomerId, Party, CustomerClass) VALUES (@p2, @p3, 'Institution')", item, "P302 Item " + tag, inst, "P302 Hospital " + tag);
        // 7 units worth 70, sold to the institution.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, Value) VALUES (@p0, 'W1', '2031-03-04', @p1, @p2, 7, 70)", dist, inst, item);
        // 5 units worth 50, with no customer.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, Value) VALUES (@p0, 'W2', '2031-03-05', '', @p1, 5, 50)", dist, item);
        // This sale falls outside the chosen week, so its 100 units and 1000 value must not reach
        // the sums.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, Value) VALUES (@p0, 'W3', '2031-03-15', '', @p1, 100, 1000)", dist, item);
        try
        {
            // The distributor list must hold the admin's distributor.
            using var browser = await Browser.AdminOnScreen("35.000", "4824.000", "WeeklyReport.aspx");
            Assert.Contains("P302 Dist " + tag, browser.Html);
            (string, string)[] form = { ("ddlDistributor", dist), ("lblFromDt", "02-Mar-2031"), ("lblToDt", "08-Mar-2031") };
            var page = await browser.Post("btnGenerate", form);
            // The row holds serial 1, the item, then 0, 5 and 7 in three quantity columns, 5 + 7 =
            // 12 as their total, and 70 + 50 = 120 as the value.
            Assert.Matches(Cells("1", "P302 Item " + tag, "0", "5.000", "7.000", "12.000", "120.0000"), page);
            // With one item, the grand total repeats the row's quantities.
            Assert.Matches(Cells("GRANDTOTAL", "0", "5.000", "7.000", "12.000"), page);

            // The export posts the same form, and its popup file is read as text.
            var file = Browser.FileText(await browser.PostForPopupFile("btnExportExcel", form));
            Assert.Contains("P302 Item " + tag, file);
            // The file must state the chosen period.
            Assert.Contains("02-Mar-2031 To 08-Mar-2031", file);
        }
        finally
        {
            // Item and customer go before the distributor.
            Sql("DELETE FROM ItemMaster WHERE Id = @p0; DELETE FROM PCustomer WHERE CustomerId = @p1", item, inst);
            // Deletes the sales, which are keyed by the distributor.
            RemoveDistributor(area, dist);
        }
    }

    [Fact]
    public async Task LiveDistributorUploadStatusShowsEachDistributorsLatestUploadAndInvoice()
    {
        // tag is the last eight of the id's fifteen digits.
        string tag = NewId().Substring(7);
        var (area, dist) = AdminsDistributor(tag);
        // FileWiseHashCode gives the upload date the row shows.
        Sql("INSERT INTO FileWiseHashCode (DistributorId, LastImportDate, FileName, FileType) VALUES (@p0, '2031-03-06', 'P302', 'IN')", dist);
        // This sale gives the invoice date the row shows.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'L1', '2031-03-04', '', 1)", dist);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4825.000", "LiveDistributorUploadStatus.aspx");
            // Generate needs no fields.
            var page = await browser.Post("btnGenerate");
            // The list runs over pages of the user's RowCount (Settings' ROWCOUNT) rows: its navigator's next page until
            // the distributor's row.
            for (int i = 0; i < 50 && !page.Contains("P302 Dist " + tag) && page.Contains("NEXT"); i++)
                page = await browser.Post("next", ("__EVENTTARGET", "dgLeftNav"), ("__EVENTARGUMENT", "NEXT"));
            // The row shows name, ERP code, then the upload date followed by the sale's voucher
            // date.
            Assert.Matches(Cells("P302 Dist " + tag, "E" + tag, "06 Mar 2031", "04 Mar 2031"), page);
        }
        finally
        {
            // Removes the upload record before the distributor.
            Sql("DELETE FROM FileWiseHashCode WHERE DistributorId = @p0", dist);
            // Deletes the sale along with the distributor.
            RemoveDistributor(area, dist);
        }
    }

    [Fact]
    public async Task StockSaleReportShowsTheRegionsOpeningPurchaseSaleAndClosing()
    {
        // zone and subZone are new ids, named through AreaLevelMaster.
        string tag = NewId().Substring(7), item = NewId(), zone = NewId(), subZone = NewId();
        var (area, dist) = AdminsDistributor(tag);
        // AreaLevelMaster ties the area to the zone and sub zone whose names the report shows.
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, ZoneId, Zone, SubZoneId, SubZone) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
            area, "P302 Area " + tag, zone, "P302 Zone " + tag, subZone, "P302 SubZone " + tag);
        // Places the distributor in that zone and sub zone, and names the item.
        Sql("UPDATE PDistributor SET ZoneId = @p1, SubZoneId = @p2 WHERE DistributorId = @p0; INSERT INTO ItemMaster (Id, Name) VALUES (@p3, @p4)", dist, zone, subZone, item, "P302 Item " + tag);
        // Before the period, 40 are bought and 15 sold, so the opening is 40 − 15 = 25.
        Sql("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, 'P1', '2031-02-10', @p1, 40)", dist, item);
        // 30 are bought within the period.
        Sql("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, 'P2', '2031-03-10', @p1, 30)", dist, item);
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'S1', '2031-02-20', @p1, 15)", dist, item);
        // 20 are sold within the period, so the closing is 25 + 30 − 20 = 35.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'S2', '2031-03-12', @p1, 20)", dist, item);
        try
        {
            // The screen's page is SelrarenStockSaleReport.aspx.
            using var browser = await Browser.AdminOnScreen("35.000", "4826.000", "SelrarenStockSaleReport.aspx");
            // The region list must offer the seeded zone.
            Assert.Contains("P302 Zone " + tag, browser.Html);
            // Choosing the region posts back and fills the sub zone and distributor lists.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", zone));
            Assert.Contains("P302 SubZone " + tag, page);
            Assert.Contains("P302 Dist " + tag, page);

            // The whole month is reported for the region.
            page = await browser.Post("btnGenerate", ("ddlRegion", zone), ("txtFromDate", "01-Mar-2031"), ("txtToDate", "31-Mar-2031"));
            // The row reads zone, sub zone, an empty cell, distributor, item, then opening 25,
            // purchase 30, sale 20 and closing 35.
            Assert.Matches(Cells("P302 Zone " + tag, "P302 SubZone " + tag, "", "P302 Dist " + tag, "P302 Item " + tag, "25.000", "30.000", "20.000", "35.000"), page);
            // With one row, the grand total repeats its four figures after four empty cells.
            Assert.Matches(Cells("GrandTotal", "", "", "", "", "25.000", "30.000", "20.000", "35.000"), page);

            // A period with no stock or sale of the region's distributors.
            page = await browser.Post("btnGenerate", ("ddlRegion", zone), ("txtFromDate", "01-Jan-2030"), ("txtToDate", "31-Jan-2030"));
            // Neither purchases nor sales fall in the earlier period.
            Assert.Contains("No data found", page);
        }
        finally
        {
            // Removes the area's level row and the item.
            Sql("DELETE FROM AreaLevelMaster WHERE AreaId = @p0; DELETE FROM ItemMaster WHERE Id = @p1", area, item);
            // Deletes the purchases and sales with the distributor.
            RemoveDistributor(area, dist);
        }
    }

    [Fact]
    public async Task ESpiritImportWorkbookHoldsTheDistributorsCustomerLinks()
    {
        string tag = NewId().Substring(7);
        // tag is the last eight of the id's fifteen digits.
        var (area, dist) = AdminsDistributor(tag);
        // The link's Name holds the party in its first 100 characters and the area after them.
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, Address, LicenceType, LicenceNo) VALUES (@p0, @p1, @p2, @p3, 'L302', @p4)",
            dist, "C" + tag, ("P302 Party " + tag).PadRight(100) + "P302 Town " + tag, "P302 Street " + tag, "LN" + tag);
        // A name shorter than 100 characters is the party alone.
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, Address, LicenceType, LicenceNo) VALUES (@p0, @p1, @p2, @p3, 'L302', @p4)",
            dist, "D" + tag, "P302 Shop " + tag, "P302 Lane " + tag, "LM" + tag);
        // The workbook name the test expects: the distributor's name with spaces turned to
        // underscores, followed by _ESpiritImport.xls.
        var name = "P302_Dist_" + tag + "_ESpiritImport.xls";
        // The workbook has a column for each division (SubGroupMaster's DIVISION group) in X to AG, so at most nine
        // divisions (a tenth runs past AG and leaves the workbook with its header row alone): the other tests' divisions
        // are set aside for this test under a group of its own and put back after it, and the test's own is the one.
        string hidden = "P302HIDDEN" + tag, division = NewId();
        // Every DIVISION row moves into the hidden group, leaving none but the test's own.
        Sql("UPDATE SubGroupMaster SET GroupId = @p0 WHERE GroupId = 'DIVISION'", hidden);
        // The test's single division, with the same text as its Name and Alias.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'DIVISION', @p1, @p1)", division, "P302 Division " + tag);
        try
        {
            // The distributor list must hold the admin's distributor.
            using var browser = await Browser.AdminOnScreen("30.000", "4827.000", "ESpiritImportExcel.aspx");
            Assert.Contains("P302 Dist " + tag, browser.Html);
            // Generate writes the workbook into the site's ManualExcelSheet folder.
            await browser.Post("btnGenerate", ("ddlDistributor", dist));
            // The workbook is downloaded by path and read as text.
            var sheet = Browser.FileText(await browser.Download("ManualExcelSheet/" + name));
            Assert.Contains("LICENCENO", sheet);
            // Both links' fields, the town cut from the long name, and the division's name and id
            // must all be in the sheet.
            foreach (var value in new[] { dist, "C" + tag, "P302 Street " + tag, "P302 Town " + tag, "LN" + tag, "P302 Division " + tag, division, "D" + tag, "P302 Shop " + tag, "P302 Lane " + tag, "LM" + tag })
                Assert.Contains(value, sheet);
        }
        finally
        {
            // The test's division is deleted before the hidden group is renamed back, so only the
            // divisions that were there before return to DIVISION.
            Sql("DELETE FROM SubGroupMaster WHERE Id = @p0; UPDATE SubGroupMaster SET GroupId = 'DIVISION' WHERE GroupId = @p1", division, hidden);
            // The links go before the distributor.
            Sql("DELETE FROM CustomerLink WHERE DistributorId = @p0", dist);
            // Deletes the distributor and its area.
            RemoveDistributor(area, dist);
            // Removes the generated workbook from the site folder.
            File.Delete(Path.Combine(Browser.SiteFolder(), "ManualExcelsheet", name));
        }
    }

    [Fact]
    public async Task ImportOneDistributorDifferentialListsTheDistributorsWaitingFiles()
    {
        // tag is the last eight of the id's fifteen digits.
        string tag = NewId().Substring(7);
        // An active distributor in one of the admin's areas.
        var (area, dist) = AdminsDistributor(tag);
        // Differential import is on, with SALE as the file sequence and a cut-off date set.
        Sql("INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileSequence, DiffCutOffDate) VALUES (@p0, 1, 'SALE', '2031-03-01')", dist);
        // The waiting file is named SND_ followed by the ERP code and _SALE.
        var file = Path.Combine(Browser.SiteFolder(), "PeriodRejectedDiff", "SND_E" + tag + "_SALE.txt");
        // Four characters long, which the list must show as 4 Bytes.
        File.WriteAllText(file, "P302");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4828.000", "ImportOneDistributorDifferential.aspx");
            // The distributor list shows the name with the ERP code in brackets and no space
            // between.
            Assert.Contains("P302 Dist " + tag + "(E" + tag + ")", browser.Html);
            // The row reads the id, name, ERP code and 1, then the file's name with its size.
            Assert.Matches(Cells(dist, "P302 Dist " + tag, "E" + tag, "1", "SND_E" + tag + "_SALE.txt(4 Bytes)"), browser.Html);
        }
        finally
        {
            // Removes the waiting file.
            File.Delete(file);
            // The file setting goes before the distributor.
            Sql("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @p0", dist);
            // Deletes the distributor and its area.
            RemoveDistributor(area, dist);
        }
    }

    // A differential distributor's sales file waits in PeriodRejectedDiff (SND_<ERPCode>_SALE.csv, quoted voucher, date
    // dd/MMM/yyyy, customer, item, quantity …, in the SALES columns of web/IFITool/SND_Settings.xml): Import splits it by
    // day through 216's AltaTec import (the day files backed up in IMPORTPATH's BACKUPTXTPATH), replaces the distributor's
    // posted sales of the file's days with its lines whose customer and item are linked (the rest wait in UnlinkedSales)
    // and moves the file to WholeFileBackup.
    [Fact]
    public async Task ImportOneDistributorDifferentialPostsTheWaitingSalesFile()
    {
        // item and customer are the targets that the links below point to.
        string tag = NewId().Substring(7), item = NewId(), customer = NewId();
        var (area, dist) = AdminsDistributor(tag);
        // The file settings are described in the comment above; SOAP1 and C1 are linked, and V0 is
        // an earlier posted sale on the file's first day.
        Sql("INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileSequence, FileType, FileExtension, DateFormat) VALUES (@p0, 1, 'SALE', 3, 20, 'dd/MMM/yyyy');" +
            "INSERT INTO DistributorMaster (Id) VALUES (@p0); INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'SOAP1', 'Soap', @p1);" +
            "INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'C1', 'Shop', @p2);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, 'V0', '2025-01-05', @p2, @p1, 99)", dist, item, customer);
        // name follows the SND_<ERPCode>_SALE.csv form.
        string name = "SND_E" + tag + "_SALE.csv", file = Path.Combine(Browser.SiteFolder(), "PeriodRejectedDiff", name);
        // V1 uses the linked C1 and SOAP1 with quantity 12 on the first day; V2's item OIL7 has no
        // ItemLink and is dated the next day.
        File.WriteAllText(file, "\"V1\",\"05/Jan/2025\",\"C1\",\"SOAP1\",\"12\",\"0\",\"\",\"\",\"1\",\"5\"\r\n" +
            "\"V2\",\"06/Jan/2025\",\"C1\",\"OIL7\",\"3\",\"0\",\"\",\"\",\"1\",\"8\"\r\n");
        try
        {
            // The screen sits under menu 30 with screen code 4828.
            using var browser = await Browser.AdminOnScreen("30.000", "4828.000", "ImportOneDistributorDifferential.aspx");
            // The list's value is the distributor id followed by the ERP code.
            var page = await browser.Post("btnImport", ("ddlDistributor", dist + "E" + tag));
            // The page must report the differential import as completed.
            Assert.Contains("Distributor with Differential Import Completed", page);
            // V0's 99 on that day is replaced, leaving only V1's 12.
            Assert.Equal(12m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity) FROM Sales WHERE DistributorId = @p0 AND VoucherDate = '2025-01-05' AND CustomerId = @p1 AND ItemId = @p2", dist, customer, item)));
            // Neither V0 nor the unlinked V2 remains in Sales.
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM Sales WHERE DistributorId = @p0 AND VoucherNumber IN ('V0', 'V2')", dist));
            // V2 waits in UnlinkedSales with its quantity of 3 and its own day.
            Assert.Equal(3m, Convert.ToDecimal(Sql("SELECT SaleQuantity FROM UnlinkedSales WHERE DistributorId = @p0 AND VoucherNumber = 'V2' AND ItemCode = 'OIL7' AND VoucherDate = '2025-01-06'", dist)));
            // The file has left PeriodRejectedDiff.
            Assert.False(File.Exists(file));
            // The whole file now sits in WholeFileBackup.
            Assert.True(File.Exists(Path.Combine(Browser.SiteFolder(), "WholeFileBackup", name)));
            // Two days in the file give two day files. long.Parse drops the id's leading zeros, so
            // 000000001234567 becomes 1234567.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH"), "IN_" + long.Parse(dist) + "_2025010?_*.TXT").Length);
        }
        finally
        {
            // Removes the file, in case the import left it in place.
            File.Delete(file);
            // Removes the whole-file backup.
            File.Delete(Path.Combine(Browser.SiteFolder(), "WholeFileBackup", name));
            // Every backup day file of this distributor is deleted, whatever its day.
            foreach (var f in Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH"), "IN_" + long.Parse(dist) + "_*")) File.Delete(f);
            // Clears each table that this test or the import writes for the distributor, including
            // the split and delete-period records.
            Sql("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @p0; DELETE FROM DistributorMaster WHERE Id = @p0; DELETE FROM ItemLink WHERE DistributorId = @p0;" +
                "DELETE FROM CustomerLink WHERE DistributorId = @p0; DELETE FROM UnlinkedSales WHERE DistributorId = @p0; DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0; DELETE FROM DistributorDeletePeriod WHERE DistributorId = @p0", dist);
            // Deletes the posted sales and the distributor's area.
            RemoveDistributor(area, dist);
        }
    }

    // A path setting left empty: Import fails and says so, and the busy flag is down again for the next import.
    [Fact]
    public async Task ImportOneDistributorDifferentialFreesTheBusyFlagWhenAPathSettingIsEmpty()
    {
        // The screen is opened first, then the backup path setting is blanked.
        using var browser = await Browser.AdminOnScreen("30.000", "4828.000", "ImportOneDistributorDifferential.aspx");
        // Blanks the backup path setting.
        Sql("UPDATE Settings SET Name = '' WHERE Id = 'WholeFileBackupPath'");
        try
        {
            // The first option's value, whatever it is, is posted as the distributor.
            string prompt = Regex.Match(browser.Html, "<option[^>]*value=\"([^\"]*)\"").Groups[1].Value;
            // The import must fail and say so on the page.
            Assert.Contains("Error while Importing Data", await browser.Post("btnImport", ("ddlDistributor", prompt)));
            // The busy flag reads "0" after the failure.
            Assert.Equal("0", Sql("SELECT Name FROM Settings WHERE Id = 'IMPORTINGPROCESS'"));
        }
        finally
        {
            // Restores the path and lowers the flag even when an assertion fails.
            Sql("UPDATE Settings SET Name = 'WholeFileBackup' WHERE Id = 'WholeFileBackupPath'; UPDATE Settings SET Name = '0' WHERE Id = 'IMPORTINGPROCESS'");
        }
    }

    // A distributor's received day files (IN_<id>_<yyyyMMdd>_<hash>.TXT in RECEIVEPATH, in the layout that AltaTec's split
    // writes) are listed; Import loads a day's first file whole and posts its linked lines to Sales. A changed file of
    // that day is compared with the first (kept in IMPORTPATH's BACKUPTXTPATH): its new lines are posted, and the line it
    // no longer holds leaves Sales and is logged in UNLINKEDSALES_DEL_LOG (prPostLinkedDiffSales). Run IFI runs the
    // inspection tool (stubs/fileinspection), whose day's log Show IFI Log shows.
    [Fact]
    public async Task ImportOneDistributorIfiAndDifferentialPostsTheChangesOfAReceivedFile()
    {
        // item and customer are the targets that the links below point to.
        string tag = NewId().Substring(7), item = NewId(), customer = NewId();
        // An active distributor in one of the admin's areas.
        var (area, dist) = AdminsDistributor(tag);
        // The same file settings and links as the differential posting test, with no earlier
        // sales.
        Sql("INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileSequence, FileType, FileExtension, DateFormat) VALUES (@p0, 1, 'SALE', 3, 20, 'dd/MMM/yyyy');" +
            "INSERT INTO DistributorMaster (Id) VALUES (@p0); INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'SOAP1', 'Soap', @p1);" +
            "INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'C1', 'Shop', @p2)", dist, item, customer);
        // day is the day files' prefix: IN_, the id without leading zeros, the day, and the '_'
        // before the hash.
        string day = "IN_" + long.Parse(dist) + "_20250105_", receive = Path.Combine(Browser.SiteFolder(), "Receive");
        // Line builds one quoted row of ten fields, all on the same day: voucher, date, customer
        // C1, item SOAP1, quantity, then the rest.
        string Line(string voucher, int quantity) => "\"" + voucher + "\",\"05/Jan/2025\",\"C1\",\"SOAP1\",\"" + quantity + "\",\"0\",\"CH1\",\"04/Jan/2025\",\"1\",\"5\"\r\n";
        // The first file of the day has V1 with 12 and V2 with 4, both linked, so 12 + 4 = 16 is
        // posted; its hash is 32 a's.
        File.WriteAllText(Path.Combine(receive, day + new string('a', 32) + ".TXT"), Line("V1", 12) + Line("V2", 4));
        try
        {
            // The screen sits under menu 30 with screen code 4829.
            using var browser = await Browser.AdminOnScreen("30.000", "4829.000", "ImportOneDistributorIFIAndDiff.aspx");
            // The row reads the id, name and ERP code of the distributor with a received file.
            Assert.Matches(Cells(dist, "P302 Dist " + tag, "E" + tag), browser.Html);
            // The list's value is the distributor id followed by the ERP code.
            var page = await browser.Post("btnImport", ("ddlDistributor", dist + "E" + tag));
            // The page must report the import as completed for this distributor.
            Assert.Contains("Import Completed for P302 Dist " + tag, page);
            // Both lines are posted: 12 + 4 = 16.
            Assert.Equal(16m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity) FROM Sales WHERE DistributorId = @p0 AND CustomerId = @p1 AND ItemId = @p2", dist, customer, item)));

            // A second file for the same day, with a hash of 32 b's, keeps V1, drops V2 and adds
            // V3 with 7.
            File.WriteAllText(Path.Combine(receive, day + new string('b', 32) + ".TXT"), Line("V1", 12) + Line("V3", 7));
            // The second import runs on the changed file.
            await browser.Post("btnImport", ("ddlDistributor", dist + "E" + tag));
            // 16 − 4 + 7 = 19: V2's 4 left Sales and V3's 7 was posted.
            Assert.Equal(19m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity) FROM Sales WHERE DistributorId = @p0", dist)));
            // V2 is no longer in Sales.
            Assert.Equal(0, Sql("SELECT COUNT(*) FROM Sales WHERE DistributorId = @p0 AND VoucherNumber = 'V2'", dist));
            // The removed V2 is logged with its quantity of 4.
            Assert.Equal(4m, Convert.ToDecimal(Sql("SELECT SaleQuantity FROM UNLINKEDSALES_DEL_LOG WHERE DistributorId = @p0 AND VoucherNumber = 'V2'", dist)));
            // Run IFI must report that the inspection tool ran.
            Assert.Contains("File Inspection Tool Executed successfully", await browser.Post("btnRunIFI"));
            // The log must hold the inspection tool's StartProcess line.
            Assert.Contains("StartProcess called", await browser.Post("btnShowIFILog"));
        }
        finally
        {
            // Removes both received files of the day.
            foreach (var f in Directory.GetFiles(receive, day + "*")) File.Delete(f);
            // Removes the day's backup files.
            foreach (var f in Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH"), day + "*")) File.Delete(f);
            // Clears each table that this test or the imports write for the distributor, including
            // the deletion log.
            Sql("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @p0; DELETE FROM DistributorMaster WHERE Id = @p0; DELETE FROM ItemLink WHERE DistributorId = @p0;" +
                "DELETE FROM CustomerLink WHERE DistributorId = @p0; DELETE FROM UnlinkedSales WHERE DistributorId = @p0; DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0;" +
                "DELETE FROM UNLINKEDSALES_DEL_LOG WHERE DistributorId = @p0", dist);
            // Deletes the posted sales and the distributor's area.
            RemoveDistributor(area, dist);
        }
    }

    // A received file whose name runs longer before its first '_' than after its last, and one with fewer '_' than an id
    // needs, do not stop the page: the first file's distributor is listed, the other file is passed over.
    [Fact]
    public async Task ImportOneDistributorIfiAndDifferentialListsAFileWithALongPrefix()
    {
        // tag is the last eight of the id's fifteen digits.
        string tag = NewId().Substring(7);
        // An active distributor in one of the admin's areas.
        var (area, dist) = AdminsDistributor(tag);
        // Differential import is on.
        Sql("INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport) VALUES (@p0, 1)", dist);
        string receive = Path.Combine(Browser.SiteFolder(), "Receive");
        // In the first name, INVOICE (seven characters) before the first '_' runs longer than
        // 1.TXT (five) after the last; the second name has a single '_'.
        string[] files = { Path.Combine(receive, "INVOICE_" + long.Parse(dist) + "_20250105_1.TXT"), Path.Combine(receive, "P302_" + tag + ".TXT") };
        // Empty files are enough, since only their names are read for the list.
        foreach (var f in files) File.WriteAllText(f, "");
        try
        {
            // The screen sits under menu 30 with screen code 4829.
            using var browser = await Browser.AdminOnScreen("30.000", "4829.000", "ImportOneDistributorIFIAndDiff.aspx");
            // The distributor appears in the list by name alone, with no ERP code.
            Assert.Contains(">P302 Dist " + tag + "</option>", browser.Html);
        }
        finally
        {
            // Removes both files.
            foreach (var f in files) File.Delete(f);
            // The setting goes before the distributor.
            Sql("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @p0", dist);
            // Deletes the distributor and its area.
            RemoveDistributor(area, dist);
        }
    }

    // The party projection popup of 083's Weekly Planning (InsertCustomerProjection) works the estimated growth out as the
    // projection is typed; a cleared projection gives none.
    [Fact]
    public async Task CustomerProjectionPopupTakesAClearedProjection()
    {
        // The popup is opened directly after logging in through the menu.
        using var browser = await Browser.AdminOnMenu();
        // The query string carries random party and brand ids, with the year, month and date the
        // popup needs.
        await browser.Open("InsertCustomerProjection.aspx?id=" + NewId() + "&Name=P302&Brand=" + NewId() + "&TSE=&Year=2031&Month=03&Date=01-Mar-2031");
        // Last year's 80 and 20 against this year's 100: 50 more is 50% up.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "txtProjection"), ("txtLYTDSale", "80"), ("txtLYTMSale", "20"), ("txtYTDSale", "100"), ("txtProjection", "50"));
        // The growth box must hold 50, with any trailing decimal zeros allowed.
        Assert.Matches("value=\"50(\\.0*)?\" name=\"txtEstimatedGrouth\"", page);
        // Only the cleared projection is posted.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "txtProjection"), ("txtProjection", ""));
        // With the projection cleared, the growth comes back as 0.
        Assert.Matches("value=\"0\" name=\"txtEstimatedGrouth\"", page);
    }

    [Fact]
    public async Task AUserOfTypeOneChoosesTheUserToWorkAs()
    {
        // boss (type 1) and clerk (type 2) share one new area.
        string tag = NewId().Substring(7), area = NewId(), boss = NewId(), clerk = NewId();
        // The area is mapped to boss.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, "P302 Area " + tag, boss);
        // Both users are active, not logged in, and stored with Db.Pw as their password.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 1, 1, 0, @p3)", boss, "P302 Boss " + tag, "boss" + tag, area);
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 2, 1, 0, @p3)", clerk, "P302 Clerk " + tag, "clerk" + tag, area);
        // Each user has a PUSER row of the same type.
        Sql("INSERT INTO PUSER (UserId, Name, AreaId, IsActive, Type) VALUES (@p0, @p1, @p2, 1, 1)", boss, "P302 Boss " + tag, area);
        Sql("INSERT INTO PUSER (UserId, Name, AreaId, IsActive, Type) VALUES (@p0, @p1, @p2, 1, 2)", clerk, "P302 Clerk " + tag, area);
        try
        {
            // A new browser with no session logs in from the start.
            using var browser = new Browser();
            await browser.Open("Login.aspx");
            // Logging in as the type-1 user must land on UserCombo.
            var page = await browser.Post("btLogin", ("txtUserId", "boss" + tag), ("txtPassword", "pw"));
            // The landing page is UserCombo.
            Assert.EndsWith("/UserCombo.aspx", browser.Url.AbsolutePath);
            // UserCombo must list the clerk.
            Assert.Contains(">P302 Clerk " + tag + "<", page);

            // The chosen user is logged in and the browser sent on to 260's Favourite Report (NewWelcomeFavourite), which
            // needs a favourite dashboard in the session that this log-in sets nowhere; its failure is not this page's.
            await Record.ExceptionAsync(() => browser.Post("btnLogin", ("ddlUser", clerk)));
            // Even so, the browser reached the favourite report.
            Assert.EndsWith("/NewWelcomeFavourite.aspx", browser.Url.AbsolutePath);
            // The clerk's LoginStatus is now set.
            Assert.Equal(true, Sql("SELECT LoginStatus FROM UserMaster WHERE Id = @p0", clerk));
        }
        finally
        {
            // PUSER rows go before the users.
            Sql("DELETE FROM PUSER WHERE UserId IN (@p0, @p1); DELETE FROM UserMaster WHERE Id IN (@p0, @p1)", boss, clerk);
            // The mapping goes before the area.
            Sql("DELETE FROM UserAreaMapping WHERE UserAreaId = @p0; DELETE FROM AreaParentList WHERE AreaId = @p0", area);
        }
    }
}
