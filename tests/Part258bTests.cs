/*
 * Tests four later pages the same way as the first set. Sql seeds rows through Db.Positional, the
 * admin's browser opens each page and posts its buttons, and the asserts read the HTML, a saved
 * workbook or a popup's file. Id15 keys and random tags in every name keep each test's rows apart.
 * The paging test seeds 41 routes, moves to the last page, deletes rows outside the page and then
 * checks what the refresh shows.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 258, its later pages: PartyMasterExcelSheet (Masters 4300), the party master entry workbook for a TSM under the
// admin, with the lookups (branches, areas … of PCustomer) as hidden list columns, saved in WODTarget as <TSM>_<id>.xls;
// RouteOutletMaster (Masters 4301, 293_pridaTia's pridaTia.RouteOutletMaster): the outlets of the routes whose name holds
// the text searched for, each as party_area_licence type_licence number; SchemeRate (Reports 4302): a cash discount
// scheme of the admin's areas, its slabs for each of its items (prSchemeRate), shown and opened as the exported file, and
// no scheme chosen refused; TransactionTableProc (Transactions 4303, Invoice Enquiry): the dealer's invoices of a
// franchise and customer ERP code in the dates (prInvoiceInquery), shown and exported, and dates the wrong way refused.
public class Part258bTests
{
    /// <summary>
    /// The admin user's id, used here as the TSM's parent in the organization tree.
    /// </summary>
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// For example, 4821337 becomes 000000004821337, which still reads as an int when the leading
    /// zeros are dropped.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');  // pages take MAX(Id) of their tables as a number (an int)

    [Fact]
    public async Task PartyMasterExcelSheetSavesTheTsmsWorkbookWithItsLookups()
    {
        string tsm = Id15(), cust = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        // One batch adds a TSM user of Type 2 whose Login is its id, places it under the admin in
        // OrganizationTree and lists it in TSMHIERARCHY. It also adds a customer whose branch name
        // must appear among the workbook's lookups.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p0, 2, 1);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0);" +
            " INSERT INTO PCustomer (CustomerId, Party, BranchId, Branch) VALUES (@p3, @p1, @p3, @p4)", tsm, "258 TSM " + tag, Admin, cust, "258 Branch " + tag);
        using var browser = await Browser.AdminOnScreen("10.000", "4300.000", "PartyMasterExcelSheet.aspx");
        Assert.Contains("value=\"" + tsm + "\">258 TSM " + tag + "<", browser.Html);
        // Creating the workbook returns no link; the file is fetched from its saved path instead.
        await browser.Post("btnCreate", ("ddlTSMName", tsm));
        var sheet = Browser.FileText(await browser.Download("WODTarget/258 TSM " + tag + "_" + tsm + ".xls"));
        Assert.Contains("Name: 258 TSM " + tag, sheet);
        Assert.Contains("258 Branch " + tag, sheet);
        // A fixed heading that every party workbook carries, whatever the TSM.
        Assert.Contains("EXTERNAL PERMANENT VISIBILITY SPACE AVAILABLE", sheet);
    }

    [Fact]
    public async Task RouteOutletMasterFindsTheOutletsOfTheRoutesSearchedFor()
    {
        string cust = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        // The outlet link is made by a SELECT on the new route's name, so its RouteId is whatever
        // identity the route received.
        Sql("INSERT INTO RouteMaster (Name, Active) VALUES (@p0, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p1, @p2, 'North', 'CL2', 'L42');" +
            " INSERT INTO RouteOutletMaster (RouteId, OutletId) SELECT Id, @p1 FROM RouteMaster WHERE Name = @p0", "258 Route " + tag, cust, "258 Outlet " + tag);
        using var browser = await Browser.AdminOnScreen("10.000", "4301.000", "RouteOutletMaster.aspx");
        // The search text is only part of the route's name "258 Route tag", so the search matches
        // names that contain it.
        var page = await browser.Post("btSearch", ("txtName", "Route " + tag));
        // Each outlet is shown as party, area, licence type and licence number joined by
        // underscores.
        Assert.Matches("258 Route " + tag + "\\s*</td><td>\\s*258 Outlet " + tag + "_North_CL2_L42\\s*</td>", page);
        // Adding an x to the text matches no route, so the outlet disappears.
        Assert.DoesNotContain("258 Outlet " + tag, await browser.Post("btSearch", ("txtName", "Route " + tag + "x")));
    }

    // 41 routes of one outlet, three pages of the user's RowCount (Settings' ROWCOUNT, 20): on the last page, 20 routes are
    // taken out and the list refreshed; it shows the last of the two pages left.
    [Fact]
    public async Task RefreshAfterRowsAreTakenOutShowsTheLastPageLeft()
    {
        // The tag is "293 R" plus the id's last seven digits, shared by all 41 route names.
        string cust = Id15(), tag = "293 R" + cust.Substring(8);
        Sql("INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, '293 Outlet', 'North', 'CL2', 'L42')", cust);
        // Names run "tag 00" to "tag 40". Two digits make their text order match their number
        // order, which the Name > comparison below depends on.
        for (int i = 0; i < 41; i++)
            Sql("INSERT INTO RouteMaster (Name, Active) VALUES (@p0, 1); INSERT INTO RouteOutletMaster (RouteId, OutletId) SELECT Id, @p1 FROM RouteMaster WHERE Name = @p0",
                tag + " " + i.ToString("00"), cust);
        using var browser = await Browser.AdminOnScreen("10.000", "4301.000", "RouteOutletMaster.aspx");
        await browser.Post("btSearch", ("txtName", tag));
        // The navigator's LAST event jumps to page three, which holds only route 40, since 41
        // routes make pages of 20, 20 and 1.
        Assert.Contains(tag + " 40", await browser.Post("LAST", ("__EVENTTARGET", "DataGridNavigator1"), ("__EVENTARGUMENT", "LAST")));
        // Names above "tag 20" are 21 to 40, so 20 routes lose their outlet. That leaves 00 to 20,
        // which is 21 routes on two pages.
        Sql("DELETE FROM RouteOutletMaster WHERE OutletId = @p0 AND RouteId IN (SELECT Id FROM RouteMaster WHERE Name > @p1 AND Name LIKE @p2)", cust, tag + " 20", tag + "%");
        // The refresh shows page two, whose only route is 20, because page three no longer exists.
        var page = await browser.Post("btnSelectedRecord");
        Assert.Contains(tag + " 20", page);
        Assert.DoesNotContain(tag + " 19", page);
    }

    [Fact]
    public async Task SchemeRateShowsTheSchemesCashDiscountSlabsForEachItem()
    {
        string area = Id15(), item = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        int scheme = Random.Shared.Next(1000000, int.MaxValue);
        // The scheme's area is mapped to the admin. It has three slabs, two of DiscountType 'c'
        // and one of 'f', and its ControlValue is the item id wrapped in single quotes.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p1, @p1);" +
            " INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate) VALUES (@p2, @p3, @p1, '2024-01-01', '2024-03-31');" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, DiscountType, DiscountRate, SlabName) VALUES (@p2, 1, 10, 'c', 2.5, '258 Ten'), (@p2, 2, 50, 'c', 4, '258 Fifty'), (@p2, 3, 5, 'f', 1, '258 Free');" +
            " INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p2, 'ITEM', @p4); INSERT INTO PItem (ItemId, Item) VALUES (@p5, @p6)",
            Admin, area, scheme, "258 Scheme " + tag, "'" + item + "'", item, "258 Item " + tag);
        using var browser = await Browser.AdminOnScreen("35.000", "4302.000", "SchemeRate.aspx");
        Assert.Contains("value=\"" + scheme + "\">258 Scheme " + tag + "<", browser.Html);
        // The placeholder "Select Scheme" is refused like no choice at all.
        Assert.Contains("Please select valid Scheme.", await browser.Post("btnSchemeDist", ("ddlSchemeDist", "Select Scheme")));
        var page = await browser.Post("btnSchemeDist", ("ddlSchemeDist", scheme.ToString()));
        // Slab 1's row follows the item: slab number 1, its name, lifting quantity 10 and rate
        // 2.5.
        Assert.Matches("258 Item " + tag + "\\s*</td>\\s*<td[^>]*>\\s*1\\s*</td>\\s*<td[^>]*>\\s*258 Ten\\s*</td>\\s*<td[^>]*>\\s*10\\s*</td>\\s*<td[^>]*>\\s*2.5\\s*</td>", page);
        Assert.Contains("258 Fifty", page);
        // The 'f' slab is left out, so only the two 'c' slabs are listed.
        Assert.DoesNotContain("258 Free", page);
        // The export opens in a popup, and the popup's file must still hold slab 2.
        Assert.Contains("258 Fifty", Browser.FileText(await browser.PostForPopupFile("ExportToExcel", ("ddlSchemeDist", scheme.ToString()))));
    }

    [Fact]
    public async Task TransactionTableProcFindsTheDealersInvoicesByFranchiseAndErpCode()
    {
        string dist = Id15(), item = Id15(), cust = Id15(), div = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        // All three sales belong to the dealer, which is tied to the division through the admin. A
        // is March on the division's item, B is March on item 'other', and C is April.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1); INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p3, @p10); INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p2, 'I258', @p3, @p4);" +
            " INSERT INTO PCustomer (CustomerId, Party, ERPCode) VALUES (@p5, 'P258', @p6);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, CustomerCode, ItemId, ItemCode, SaleQuantity, PriceToStockiest) VALUES" +
            " (@p0, @p7, '2019-03-05', @p5, 'C1', @p2, 'I1', 2, 10), (@p0, @p8, '2019-03-06', @p5, 'C1', 'other', 'I2', 3, 5), (@p0, @p9, '2019-04-06', @p5, 'C1', @p2, 'I1', 3, 5)",
            dist, "258 Dealer " + tag, item, div, "258 Franchise " + tag, cust, "ERP" + tag, "INVA" + tag, "INVB" + tag, "INVC" + tag, Admin);
        using var browser = await Browser.AdminOnScreen("45.000", "4303.000", "TransactionTableProc.aspx");
        // The franchise list holds the division's name.
        Assert.Contains("258 Franchise " + tag, browser.Html);
        (string, string)[] search = { ("txtDealerName", "258 Dealer " + tag), ("hdfDistributorid", dist), ("ddlFranchise", div), ("txtCustERPCode", "ERP" + tag), ("txtFromDate", "2019-03-01"), ("txtToDate", "2019-03-31") };
        var page = await browser.Post("btnSearch", search);
        // A's row carries its date, the customer's ERP code, quantity 2 and value 20, which is 2
        // at a price of 10.
        Assert.Matches("INVA" + tag + "</td><td>2019-03-05</td><td>[^<]*</td><td>ERP" + tag + "</td><td>1</td><td>2[.0]*</td><td>20[.0]*</td>", page);
        // B falls outside the franchise because its item is not one of the division's.
        Assert.DoesNotContain("INVB" + tag, page);
        // C's 6 April date lies after the 31 March end.
        Assert.DoesNotContain("INVC" + tag, page);
        Assert.Contains("INVA" + tag, Browser.FileText(await browser.PostForPopupFile("btnExportToExcel", search)));
        // Reversed dates are refused with a message.
        Assert.Contains("From date should be less than todate", await browser.Post("btnSearch", ("txtFromDate", "2019-03-31"), ("txtToDate", "2019-03-01")));
    }
}
