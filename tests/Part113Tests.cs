/*
 * Integration tests that seed the database with positional SQL, open a screen as the admin through
 * Browser, post form fields and buttons, and then check both the returned HTML and the rows the
 * page wrote. The helpers at the top build shared fixtures: a distributor and users tied to the
 * admin id, a GST customer-link case, the region search and the text of an exported file. Each
 * test calls those helpers first and then drives one page. Random 15-digit ids and a 7-digit tag
 * keep each test's rows and names apart from other data in the same database, so the assertions
 * can search the page for tagged texts. For popups, a test opens the popup's URL, then uses Back
 * to restore the saved list page before posting the refresh that the popup's script would trigger.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 113: Customer Link Approval On GST No (Linking, 3130), Dashboard Summary (Dashboards, 3131), JALTELIO Portal
// Audit Log Details (Administration, 3132), Scheme Report (Reports, 3133), Sales Additional Details Update
// (Transactions, 1871; its rows open 087's popup), 188's Primary Sale (Transactions, 3134) and its InsertSale popup,
// and the Monthly Journey Plan's route search (Transactions, 1903). Part 114: Manual Stock Sales Excel (Imports, 3135).
// No built page writes the surveys, sales, schemes or portal log these read, so the tests write them.
public class Part113Tests
{
    /// <summary>
    /// The user id that the helpers map areas, distributor allocations and child users to, so the
    /// seeded rows appear in the admin's lists.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// Draws a number from 1,000,000 up to int.MaxValue - 1 and left-pads it with zeros to 15
    /// characters; for example, 1234567 becomes 000000001234567.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    /// <summary>
    /// Seven digits (1000000 to 9999998) that are appended to names, so a test can find its own
    /// rows on pages that also show other tests' data.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, 9999999).ToString();

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Passes the menu group, the screen id and the page on to Browser.AdminOnScreen; the tests
    /// read browser.Html straight away, so the browser starts on that page.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A distributor in an area mapped to the admin (the pages' lists) and allocated to it (fnGetDistributorOfUser).
    static string Distributor(string name)
    {
        string dist = Id15(), area = Id15();
        // The area is its own parent (@p1 is both AreaId and AreaParentId) and takes the
        // distributor's name, the ERPCode reuses the distributor id, and division '1' allocates
        // the distributor to the admin.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p2, @p1);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p3, @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, ERPCode) VALUES (@p0, @p2, @p1, @p0);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', @p3)", dist, area, name, Admin);
        // Only the distributor id is returned; a test that needs the area reads it back from
        // PDistributor, as the scheme test does.
        return dist;
    }

    // A user under the admin (OrganizationTree), as fnGetUserChildren reads them.
    static string User(string name, string login = null)
    {
        string id = Id15();
        // The user is written with Type 2 and IsActive 1, and the login falls back to the id, so
        // every user gets a distinct login unless one is passed.
        Sql("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p2, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p3)",
            id, name, login ?? id, Admin);
        return id;
    }

    // The text of the file that a page's export opens with window.open('<file>', ...): a workbook's cells, or the HTML
    // table that the export wrote as it is.
    static async Task<string> Export(Browser browser, string page)
    {
        // Takes the first argument of the first window.open('…') call on the page; the NotEqual
        // assertion fails the test when the page opened no file.
        var file = Regex.Match(page, @"window\.open\('([^']+)'").Groups[1].Value;
        Assert.NotEqual("", file);
        var bytes = await browser.Download(file);
        // Bytes that start with "PK" are a zip container, as xlsx workbooks are, and go through
        // SheetText; anything else is decoded as UTF-8 text, such as an HTML table.
        return bytes[0] == 'P' && bytes[1] == 'K' ? Browser.SheetText(bytes) : System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Builds one pending link: the distributor's CustomerLink row carries a GST number, its
    /// TargetId is the placeholder customer, and a holder user with the same GSTNumber owns the
    /// customer that approval should link to. It returns the CustomerLink Id as text.
    /// </summary>
    static string CustomerLink(string tag, out string region, out string dist, out string placeholder, out string customer)
    {
        string gst = "G113" + tag;
        region = Id15(); dist = Id15(); placeholder = Id15(); customer = Id15();
        string holder = Id15();
        AreaLevels.Restore();
        // The region id and name go into both AreaLevelMaster and PDistributor, so the region
        // lists the distributor. The holder (Type 4) carries the GST number and the "113 Shop"
        // name, and the second PCustomer points to that holder through UserId.
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, RegionId, Region) VALUES (@p4, @p5, @p2, @p3);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p6, @p7);" +
            " INSERT INTO UserMaster (Id, Name, Type, Address, GSTNumber) VALUES (@p8, @p9, 4, '113 Street', @p10);" +
            " INSERT INTO PCustomer (CustomerId, Party, UserId, LicenceType) VALUES (@p11, @p9, @p8, 'GST')",
            Id15(), "113 Area " + tag, region, "113 Region " + tag, dist, "113 Dist " + tag, placeholder, "newparty_113" + tag,
            holder, "113 Shop " + tag, gst, customer);
        // LicenceNo matches the holder's GSTNumber, and IsLinkUpdated 0 marks the row as not yet
        // approved.
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, Address, LicenceType, LicenceNo, TargetId, IsLinkUpdated) VALUES (@p0, @p1, @p2, 'Old Road', 'GST', @p3, @p4, 0)",
            dist, "C" + tag, "113 Retailer " + tag, gst, placeholder);
        // The distributor id is fresh, so this lookup matches only the row just inserted.
        return Sql("SELECT Id FROM CustomerLink WHERE DistributorId = @p0", dist).ToString();
    }

    // The region chosen (its distributors listed), then the search for that region and distributor.
    static async Task<string> SearchRegion(Browser browser, string region, string dist)
    {
        // Naming ddlState as __EVENTTARGET reproduces the dropdown's postback; the distributor
        // must appear in the refreshed list before the search can pick it.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        Assert.Contains($"<option value=\"{dist}\">", page);
        // The search posts the region again along with the distributor chosen from the refreshed
        // list.
        return await browser.Post("btSearch", ("ddlState", region), ("cmbDistributor", dist));
    }

    [Fact]
    public async Task CustomerLinkApprovalLinksTheNewCustomerToTheHolderOfItsGstNumber()
    {
        string tag = Tag(), link = CustomerLink(tag, out var region, out var dist, out _, out var customer);
        using var browser = await Screen("20.000", "3130.000", "CustomerLinkApprovalOnGSTNO.aspx");
        // The region dropdown shows the seeded region under its name.
        Assert.Contains($"<option value=\"{region}\">113 Region {tag}</option>", browser.Html);
        var page = await SearchRegion(browser, region, dist);
        // The grid row shows the distributor's retailer name next to the shop name of the GST
        // holder.
        Assert.Contains("113 Retailer " + tag, page);
        Assert.Contains("113 Shop " + tag, page);
        // The distributor is fresh, so the grid holds one row, and the first checkbox name of the
        // form grdData$ctlNN$chkbox belongs to it.
        string box = Regex.Match(page, "name=\"(grdData\\$ctl\\d+\\$chkbox)\"").Groups[1].Value;
        // "on" is the value a browser posts for a ticked checkbox.
        page = await browser.Post("btnUpdate", (box, "on"), ("ddlState", region), ("cmbDistributor", dist));
        // After approval, TargetId moves from the placeholder to the holder's customer,
        // IsLinkUpdated becomes true, and the approved row leaves the list.
        Assert.Equal(customer, Sql("SELECT TargetId FROM CustomerLink WHERE Id = @p0", int.Parse(link)));
        Assert.Equal(true, Sql("SELECT IsLinkUpdated FROM CustomerLink WHERE Id = @p0", int.Parse(link)));
        Assert.DoesNotContain("113 Retailer " + tag, page);
    }

    [Fact]
    public async Task CustomerLinkApprovalLeavesARowThatIsNotTicked()
    {
        string tag = Tag(), link = CustomerLink(tag, out var region, out var dist, out var placeholder, out _);
        using var browser = await Screen("20.000", "3130.000", "CustomerLinkApprovalOnGSTNO.aspx");
        await SearchRegion(browser, region, dist);
        // No checkbox is posted, so the update has nothing to approve: TargetId stays the
        // placeholder and the row stays listed.
        var page = await browser.Post("btnUpdate", ("ddlState", region), ("cmbDistributor", dist));
        Assert.Equal(placeholder, Sql("SELECT TargetId FROM CustomerLink WHERE Id = @p0", int.Parse(link)));
        Assert.Contains("113 Retailer " + tag, page);
    }

    [Fact]
    public async Task DashboardSummaryGivesEachTsmsCoverageOfTheBrand()
    {
        // The TSM has two outlets mapped through CustomerDivisionSalesman, and only shop has a
        // survey; other stays unsurveyed.
        string tag = Tag(), brand = Id15(), size = Id15(), item = Id15(), tsm = User("113 TSM " + tag), shop = Id15(), other = Id15();
        // The item is TSM-relevant and its brand has a survey sequence number. The survey is dated
        // 10 March 2026, and the Sales row is dated today.
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSizeId, ItemSize, TSMRelevance) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1);" +
            " INSERT INTO ItemMaster (Id, Name, TSMRelevance) VALUES (@p0, @p1, 1); INSERT INTO TsmSurveyBrandSequence (BrandId, SeqNo) VALUES (@p2, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p6, '113 Bar'), (@p7, '113 Pub');" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p6, '1', @p8), (@p7, '1', @p8);" +
            " INSERT INTO TSMSurvey (TSMID, OutletId, VisitDate, CreatedDate, SKUBilledCount, IsEdited) VALUES (@p8, @p6, '2026-03-10', '2026-03-10', 2, 0);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES ('113', @p9, @p0, 1)",
            item, "113 Gin " + tag, brand, "113 Brand " + tag, size, "113 750ml " + tag, shop, other, tsm, DateTime.Today);
        // Written as a separate statement because the answer needs the survey's generated ID,
        // taken as the TSM's highest.
        Sql("INSERT INTO TSMSurveyAnswers (TSMSurveyId, QuestionId, ItemId, AnswerValue, CreatedDate) VALUES ((SELECT MAX(ID) FROM TSMSurvey WHERE TSMID = @p0), 1, @p1, 1, '2026-03-10')", tsm, item);
        using var browser = await Screen("40.000", "3131.000", "DashboardSummary.aspx");
        Assert.Contains($"<option value=\"{brand}\">113 Brand {tag}</option>", browser.Html);
        // March 2026 matches the survey's VisitDate, and the brand and size are the seeded item's.
        var page = await browser.Post("btnGenerate", ("ddlMonth", "Mar"), ("ddlYear", "2026"), ("ddlBrand", brand), ("ddlItemSize", size));
        // Two outlets of the TSM's, one surveyed about the brand: 50 % covered, in one call.
        Assert.Contains("> 113 TSM " + tag + " </td>", page);
        // Assert.Matches reads the expected text as a pattern, so the dot in "2.00" matches any
        // character.
        Assert.Matches("Universe</td><td align=left>Outlets</td><td align=center bgcolor='#F8BF05'>2.00</td>", page);
        Assert.Matches("covered for the month</td><td align=left>Outlets</td><td align=center bgcolor='#FFFF00'>1.00</td>", page);
        Assert.Matches("Coverage %</td><td align=left>%</td><td align=center bgcolor='#C6EFCE'>50%</td>", page);
        // The exported file is fetched and must name the TSM as well.
        Assert.Contains("113 TSM " + tag, await Export(browser, await browser.Post("btnExportToExcel")));
    }

    [Fact]
    public async Task PortalAuditLogDetailsShowsTheUsersActionsInThePeriod()
    {
        // The login "p113" plus the tag gives the autocomplete a prefix that matches only this
        // user.
        string tag = Tag(), user = User("113 Portal " + tag, "p113" + tag);
        // Three log rows: the March Dealer-Info row should be shown, the Login row is filtered out
        // by ddlOption, and the April row falls outside the period.
        Sql("INSERT INTO SelsalixAuditLog (UserId, ChangeDateTime, ControlName, ChangeDescription, IpAddress) VALUES" +
            " (@p0, '2026-03-05 10:00', 'Dealer-Info', @p1, '10.0.0.1'), (@p0, '2026-03-05 09:00', 'Login', 'Logged in', '10.0.0.1'), (@p0, '2026-04-02 09:00', 'Dealer-Info', @p2, '10.0.0.1')",
            user, "113 viewed " + tag, "113 later " + tag);
        using var browser = await Screen("60.000", "3132.000", "JALTELIOPortalAuditLogDetails.aspx");
        // The current page is saved so that, after the web-service call, Back can restore the form
        // and the report is posted from it.
        var (url, html) = (browser.Url, browser.Html);
        // The body uses the prefixText, count and contextKey fields of the autocomplete service.
        var json = await browser.PostBody("Customer_history.asmx/GetUserName", "application/json; charset=utf-8", $"{{\"prefixText\":\"p113{tag}\",\"count\":10,\"contextKey\":\"\"}}");
        // The JSON carries its result as an escaped string: First is "Name (Login)" and Second is
        // the user id, which the report form posts in hdfUserid.
        Assert.Contains($"\\\"First\\\":\\\"113 Portal {tag} (p113{tag})\\\",\\\"Second\\\":\\\"{user}\\\"", json);
        browser.Back(url, html);
        // Both the typed name and the hidden user id are posted, as picking the user from the
        // autocomplete fills both.
        var page = await browser.Post("btnGenerate", ("txtFromMonth", "01-Mar-2026"), ("txtToMonth", "31-Mar-2026"), ("ddlOption", "Dealer-Info"),
            ("txt_User", "113 Portal " + tag), ("hdfUserid", user));
        Assert.Contains("113 viewed " + tag, page);
        Assert.DoesNotContain("Logged in", page);
        Assert.DoesNotContain("113 later " + tag, page);
        Assert.Contains("113 viewed " + tag, await Export(browser, await browser.Post("btnExportToExcel")));
    }

    [Fact]
    public async Task PortalAuditLogDetailsSaysWhenNothingWasLogged()
    {
        using var browser = await Screen("60.000", "3132.000", "JALTELIOPortalAuditLogDetails.aspx");
        // A two-day period in 2016 with no user or option given is expected to have no log rows.
        var page = await browser.Post("btnGenerate", ("txtFromMonth", "01-Jan-2016"), ("txtToMonth", "02-Jan-2016"));
        Assert.Contains("No records found", page);
    }

    [Fact]
    public async Task SalesAdditionalDetailsUpdateChangesAVouchersSalesRepresentativeThroughItsPopup()
    {
        // Distributor makes the distributor listable for the admin, and User makes both
        // representatives children of the admin.
        string tag = Tag(), dist = Distributor("113 Pharma " + tag), voucher = "V113" + tag, item = Id15(), hospital = Id15(),
            rep = User("113 Rep " + tag), rep2 = User("113 Rep2 " + tag);
        // The Sales voucher's ItemCode S113 is linked through ItemLink to the name "113 Stent",
        // which the popup shows; the hospital is a PCustomer and the surgeon a SurgeonMaster row.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, SaleQuantity) VALUES (@p0, @p1, '2026-03-05', @p2, 'S113', 4);" +
            " INSERT INTO ItemLink (DistributorId, TargetId, Code, Name) VALUES (@p0, @p2, 'S113', '113 Stent');" +
            " INSERT INTO PCustomer (CustomerId, Party, ERPCode) VALUES (@p3, @p4, 'H113'); INSERT INTO SurgeonMaster (SurgeonName, ERPCode) VALUES (@p5, 'D113')",
            dist, voucher, item, hospital, "113 Hospital " + tag, "113 Surgeon " + tag);
        // The surgeon's Id is generated by the database, so it is read back by name.
        string surgeon = Sql("SELECT MAX(Id) FROM SurgeonMaster WHERE SurgeonName = @p0", "113 Surgeon " + tag).ToString();
        // The voucher's details row is keyed by distributor and voucher number and starts with rep
        // and the remark "first".
        Sql("INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId, Remark) VALUES (@p0, @p1, @p2, @p3, @p4, 'first')",
            dist, voucher, hospital, surgeon, rep);
        using var browser = await Screen("45.000", "1871.000", "SalesAdditionalDetailsUpdate.aspx");
        Assert.Contains("<option value=\"" + dist + "\">113 Pharma " + tag + "</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlDistributor", dist), ("txtFromDate", "1-Mar-2026"), ("txtToDate", "31-Mar-2026"));
        // The row shows the voucher link, the date as "05 Mar 2026", then the distributor,
        // hospital, surgeon and representative names.
        Assert.Matches($">{voucher}</a>\\s*</td><td>05 Mar 2026</td><td>113 Pharma {tag}</td><td>113 Hospital {tag}</td><td>113 Surgeon {tag}</td><td>113 Rep {tag}</td>", page);
        // The list URL and page are kept so the list can be restored with Back after the popup.
        var (list, listPage) = (browser.Url, page);
        // The popup URL is the argument of the row's openUpdate('…') call.
        var popup = Regex.Match(page, "openUpdate\\('(SalesAdditionalDetailsUpdatePopup\\.aspx[^']+)'\\)").Groups[1].Value;
        page = await browser.Open(popup);
        Assert.Contains("113 Stent", page);
        page = await browser.Post("btnUpdate", ("ddlSalesRepName", rep2), ("txtRemark", "changed"));
        // The popup's response clicks btnHidden on its opener to refresh the list; the test makes
        // that postback itself further down.
        Assert.Contains("window.opener.document.getElementById('btnHidden').click();", page);
        Assert.Equal(rep2, Sql("SELECT SalesRepId FROM SalesAdditionalDetails WHERE DistributorId = @p0 AND VoucherNumber = @p1", dist, voucher));
        browser.Back(list, listPage);
        page = await browser.Post("btnHidden", ("ddlDistributor", dist), ("txtFromDate", "1-Mar-2026"), ("txtToDate", "31-Mar-2026"));
        // After the refresh, the row shows the second representative followed by the new remark.
        Assert.Contains($"<td>113 Rep2 {tag}</td><td>changed</td>", page);
    }

    [Fact]
    public async Task SalesAdditionalDetailsUpdateSaysWhenThePeriodHasNoVoucher()
    {
        // A fresh distributor with no sales, so the period finds no voucher.
        string dist = Distributor("113 Empty " + Tag());
        using var browser = await Screen("45.000", "1871.000", "SalesAdditionalDetailsUpdate.aspx");
        var page = await browser.Post("btnGo", ("ddlDistributor", dist), ("txtFromDate", "1-Jan-2016"), ("txtToDate", "2-Jan-2016"));
        Assert.Contains("Data does not exists for selected criteria.", page);
    }

    [Fact]
    public async Task SchemeReportGivesTheSlabsOutletsReachedFreeIssuesAndExceptions()
    {
        // big and small take part in the scheme, kept is excepted, item is the scheme item and
        // free is the slab's free item.
        string tag = Tag(), dist = Distributor("113 Scheme Dist " + tag), item = Id15(), free = Id15(), big = Id15(), small = Id15(), kept = Id15();
        // The scheme area is the distributor's area, read back because Distributor returns only
        // the distributor id.
        string area = Sql("SELECT AreaId FROM PDistributor WHERE DistributorId = @p0", dist).ToString();
        int scheme = Random.Shared.Next(100000000, int.MaxValue);
        // The ITEM control value is the item id wrapped in single quotes. Slab 1 asks for 10
        // lifted and gives 2 free plus a 5 % discount. The April row for big falls outside the
        // scheme's March dates.
        Sql("INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate) VALUES (@p0, @p1, @p2, '2026-03-01', '2026-03-31');" +
            " INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p0, 'ITEM', @p3);" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemId, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@p0, 1, 10, @p4, 2, 'P', 5);" +
            " INSERT INTO SchemeExecptionCustomer (SchemeId, ControlId, ControlValue) VALUES (@p0, 'CUSTOMER', @p7);" +
            " INSERT INTO PItem (ItemId, Item) VALUES (@p5, @p8), (@p4, @p9);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p6, '113 Big'), (@p10, '113 Small'), (@p7, '113 Kept');" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES" +
            " (@p11, '2026-03-05', @p6, @p5, 12, 2, 10), (@p11, '2026-03-06', @p10, @p5, 5, 0, 10), (@p11, '2026-03-07', @p7, @p5, 20, 1, 10), (@p11, '2026-04-01', @p6, @p5, 50, 0, 10)",
            scheme, "113 Scheme " + tag, area, "'" + item + "'", free, item, big, kept, "113 Rum " + tag, "113 Glass " + tag, small, dist);
        using var browser = await Screen("35.000", "3133.000", "SchemeReport.aspx");
        Assert.Matches($"value=\"{scheme}\">113 Scheme {tag}</option>", browser.Html);
        // Choosing the scheme posts back and fills the distributor list for that scheme's area.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbScheme"), ("cmbScheme", scheme.ToString()));
        Assert.Contains($"<option value=\"{dist}\">113 Scheme Dist {tag}</option>", page);
        page = await browser.Post("btnDisplay", ("cmbScheme", scheme.ToString()), ("cmbDistributor", dist));
        // Big bought 12 (slab 1: 2 free, 5 % of 120 off), Small 5 (no slab); Kept is left out of the scheme.
        Assert.Contains($"<td>113 Scheme Dist {tag}</td><td align=\"right\">2</td><td align=\"right\">1</td><td align=\"right\">17.00</td><td align=\"right\">2.00</td><td align=\"right\">6.00</td>", page);
        // The free item's row: 1 outlet received it, 2.00 due and 2.00 given.
        Assert.Contains($"<td>113 Glass {tag}</td><td align=\"right\">1</td><td align=\"right\">2.00</td><td align=\"right\">2.00</td>", page);
        // kept is listed among the exceptions with its 20.00 sold and 1.00 free.
        Assert.Contains("<td>113 Kept</td><td align=\"right\">20.00</td><td align=\"right\">1.00</td>", page);
        page = await browser.Post("btnOutletDetails", ("cmbScheme", scheme.ToString()), ("cmbDistributor", dist));
        // Outlet details: big sold 12.00, reached slab 1, got 2.00 free and 6.00 off; small's 5.00
        // is below 10 and leaves the slab cell blank.
        Assert.Contains("<td>113 Big</td><td align=\"right\">12.00</td><td align=\"right\">1</td><td align=\"right\">2.00</td><td align=\"right\">6.00</td>", page);
        Assert.Contains("<td>113 Small</td><td align=\"right\">5.00</td><td>&nbsp;</td>", page);
        // The Excel export also lists the excepted outlet.
        Assert.Contains("113 Kept", await Export(browser, await browser.Post("btnExcel", ("cmbScheme", scheme.ToString()), ("cmbDistributor", dist))));
    }

    // Primary Sale's Sale link of the brand: the InsertSale popup it opens, for the distributor and financial year.
    static async Task<string> SaleOfBrand(Browser browser, string page, string brandName)
    {
        // Finds the lnkSale postback, with its quotes HTML-encoded as &#39;, in the row whose next
        // cell is the brand name; Regex.Escape keeps characters in the name from acting as pattern
        // syntax.
        string link = Regex.Match(page, "__doPostBack\\(&#39;(dgDistributorTarget\\$ctl\\d+\\$lnkSale)&#39;,&#39;&#39;\\)[^<]*</a>\\s*</td><td>" + Regex.Escape(brandName) + "<").Groups[1].Value;
        Assert.NotEqual("", link);
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        // The popup URL is taken from the script's mywin.location.href assignment, and
        // Regex.Unescape undoes backslash escapes in that script string.
        return Regex.Unescape(Regex.Match(page, "mywin\\.location\\.href='([^']+)'").Groups[1].Value);
    }

    [Fact]
    public async Task PrimarySaleEntersABrandsMonthlySalesThroughItsPopup()
    {
        string tag = Tag(), dist = Id15(), brand = Id15();
        // The distributor is a DistributorMaster row with a contact person, and the brand is a
        // SubGroupMaster row in group BRAND.
        Sql("INSERT INTO DistributorMaster (Id, ContactPerson) VALUES (@p0, @p1); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p2, 'BRAND', @p3)",
            dist, "113 Primary " + tag, brand, "113 Vodka " + tag);
        using var browser = await Screen("45.000", "3134.000", "PrimarySale.aspx");
        // Fetching the targets for financial year 2025-2026 lists the brands, each with its Sale
        // link.
        var page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("txtYear", "2025-2026"));
        var (list, listPage) = (browser.Url, page);
        var popup = await SaleOfBrand(browser, page, "113 Vodka " + tag);
        // The popup carries the brand as BrandId and the distributor as VendorId.
        Assert.StartsWith("InsertSale.aspx?BrandId=" + brand + "&VendorId=" + dist, popup);
        await browser.Open(popup);
        page = await browser.Post("btUpdate", ("txtApr", "10"), ("txtJan", "5"));
        // The popup's response clicks btnSelectedRecord on its opener to refresh the list.
        Assert.Contains("getElementById('btnSelectedRecord').click();", page);
        // April falls in 2025 and January in 2026 of the financial year (FIRSTMONTH 4), each on its month's last day.
        Assert.Equal(new DateTime(2025, 4, 30), Sql("SELECT Date FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Year = '2025-2026' AND Month = 4", dist, brand));
        Assert.Equal(5m, Sql("SELECT SaleQuantity FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Year = '2025-2026' AND Month = 1 AND Date = '2026-01-31'", dist, brand));
        browser.Back(list, listPage);
        page = await browser.Post("btnSelectedRecord", ("cmbDistributor", dist), ("txtYear", "2025-2026"));
        // Months run from April to March: April holds 10, the eight blank cells are May to
        // December, January holds 5, February and March are blank, and the total is 15 ({{8}} is a
        // literal {8} here).
        Assert.Matches($"<td>113 Vodka {tag}</td><td>10(\\.0+)?</td>(<td>&nbsp;</td>){{8}}<td>5(\\.0+)?</td><td>&nbsp;</td><td>&nbsp;</td><td>15(\\.0+)?</td>", page);
        // Opened again, the popup shows the months entered; April changed and January cleared.
        page = await browser.Open(popup);
        // The reopened popup shows April's saved 10.
        Assert.Matches("value=\"10(\\.0+)?\" name=\"txtApr\"", page);
        await browser.Post("btUpdate", ("txtApr", "12"), ("txtJan", ""));
        // A sum of 12 shows that April's row was updated in place rather than added again.
        Assert.Equal(12m, Sql("SELECT SUM(SaleQuantity) FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Month = 4", dist, brand));
        // Clearing January removes its row instead of keeping a zero.
        Assert.Equal(0, Sql("SELECT COUNT(*) FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Month = 1", dist, brand));
    }

    [Fact]
    public async Task PrimarySaleLeavesOutAQuantityThatIsNoNumber()
    {
        string tag = Tag(), dist = Id15(), brand = Id15();
        Sql("INSERT INTO DistributorMaster (Id, ContactPerson) VALUES (@p0, @p1); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p2, 'BRAND', @p3)",
            dist, "113 Primary " + tag, brand, "113 Vodka " + tag);
        using var browser = await Screen("45.000", "3134.000", "PrimarySale.aspx");
        var page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("txtYear", "2025-2026"));
        await browser.Open(await SaleOfBrand(browser, page, "113 Vodka " + tag));
        // "ten" is not a number, so no May row is written, while June's 3 is still saved.
        await browser.Post("btUpdate", ("txtMay", "ten"), ("txtJun", "3"));
        Assert.Equal(0, Sql("SELECT COUNT(*) FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Month = 5", dist, brand));
        Assert.Equal(3m, Sql("SELECT SaleQuantity FROM DistributorPrimaryTarget WHERE DistributorId = @p0 AND BrandId = @p1 AND Month = 6", dist, brand));
    }

    [Fact]
    public async Task PrimarySalePopupShowsABrandNameAsItsText()
    {
        // The brand name contains an ampersand, which HTML must encode.
        string tag = Tag(), dist = Id15(), brand = Id15(), name = "113 Gin & Tonic " + tag;
        Sql("INSERT INTO DistributorMaster (Id, ContactPerson) VALUES (@p0, @p1); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p2, 'BRAND', @p3)",
            dist, "113 Primary " + tag, brand, name);
        using var browser = await Screen("45.000", "3134.000", "PrimarySale.aspx");
        var page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("txtYear", "2025-2026"));
        page = await browser.Open(await SaleOfBrand(browser, page, name));
        // The name appears HTML-encoded, with &amp;, inside the span, so it is shown as text.
        Assert.Contains(">" + System.Net.WebUtility.HtmlEncode(name) + "</span>", page);
    }

    [Fact]
    public async Task MonthlyJourneyPlanPlansTheRetailersOfARoute()
    {
        // The route id is not zero-padded, so it stays a plain number, as the comment on the
        // activation insert says the plan reads it.
        string tag = Tag(), executive = User("113 Planner " + tag), route = Random.Shared.Next(1000000, int.MaxValue).ToString(), bar = Id15(), pub = Id15();
        // Two active retailers on the route, both assigned to the executive.
        Sql("INSERT INTO PCustomer (CustomerId, Party, ERPCode, Area, RouteId, RouteName, IsActive) VALUES (@p0, '113 Bar', 'B1', 'East', @p2, @p3, 1), (@p1, '113 Pub', 'P1', 'East', @p2, @p3, 1);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, '1', @p4), (@p1, '1', @p4)", bar, pub, route, "113 Route " + tag, executive);
        // 264's plan lists the executives whose mobile app is active, and reads a route's id as a number (RouteMaster's Id).
        Sql("INSERT INTO MobileAppUserActivation (UserId, IsActiveMobileUser) VALUES (@p0, 1)", executive);
        using var browser = await Screen("45.000", "1903.000", "MonthlyJourneyPlan.aspx");
        // Choosing the executive posts back so that the later steps use their plans.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExecutive"), ("ddlExecutive", executive));
        // The 12th of next month; for example, from 20 March 2026 the first of the month is 1
        // March, one month on is 1 April, and 11 days later is 12 April 2026.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(11);
        // A form sends only its checked radio button: the search is by distributor or retailer until Route is clicked.
        await browser.Post("__LASTFOCUS", ("__EVENTTARGET", "Calendar1"), ("__EVENTARGUMENT", (day - new DateTime(2000, 1, 1)).Days.ToString()), ("rblResult", "0"));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rblResult_1"), ("rblResult", "1"));
        // Once Route is chosen, the route autocomplete is keyed to the executive.
        Assert.Contains("Customer_history.asmx/GetRouteName\",key:\"" + executive + "\"", page);
        var (url, html) = (browser.Url, browser.Html);
        // Searches routes by name with the executive as the context key; Second is the route id.
        var json = await browser.PostBody("Customer_history.asmx/GetRouteName", "application/json; charset=utf-8", $"{{\"prefixText\":\"113 Route {tag}\",\"count\":10,\"contextKey\":\"{executive}\"}}");
        Assert.Contains($"\\\"First\\\":\\\"113 Route {tag}\\\",\\\"Second\\\":\\\"{route}\\\"", json);
        browser.Back(url, html);
        // hdfid carries the chosen route id, and Add lists that route's retailers, each shown with
        // its id stripped of leading zeros in brackets.
        page = await browser.Post("btnAdd", ("rblResult", "1"), ("txtSearch", "113 Route " + tag), ("hdfid", route));
        Assert.Contains("[" + bar.TrimStart('0') + "] </option>", page);
        Assert.Contains("[" + pub.TrimStart('0') + "] </option>", page);
        await browser.Post("btnSave", ("rblResult", "1"));
        // Saving plans both retailers on the chosen day as entity type '2', stored under the ids
        // without leading zeros.
        Assert.Equal(2, Sql("SELECT COUNT(*) FROM MJPMasterDetails d INNER JOIN MJPMaster m ON m.ID = d.MJPMasterID WHERE m.ExecutiveID = @p0 AND d.PlannedDate = @p1 AND d.EntityType = '2' AND d.EntityTypeID IN (@p2, @p3)",
            executive, day, bar.TrimStart('0'), pub.TrimStart('0')));
    }

    [Fact]
    public async Task ManualStockSalesExcelGivesTheDistributorsSheetOfTheMonth()
    {
        string tag = Tag(), dist = Distributor("113 Stockist " + tag), item = Id15();
        // The ItemLink insert date lies in March. The opening stock is 7, and the two March
        // purchases are 30 and 6.
        Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, InsertDate) VALUES (@p0, 'T1', @p1, @p2, '2026-03-02');" +
            " INSERT INTO ManualStockAndSales (DistributorId, ItemId, OpeningStock) VALUES (@p0, @p2, 7);" +
            " INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, '2026-03-04', @p2, 30), (@p0, '2026-03-20', @p2, 6)",
            dist, "114 Tea " + tag, item);
        using var browser = await Screen("30.000", "3135.000", "ManualStockSalesExcel.aspx");
        Assert.Contains($"<option value=\"{dist}\">113 Stockist {tag}</option>", browser.Html);
        // PostForFile returns the downloaded workbook's bytes, which SheetText turns into its
        // cells' text.
        var sheet = Browser.SheetText(await browser.PostForFile("btnCreateExcel", ("ddlStockSales", dist), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026")));
        // The sheet must hold the distributor, the column headings and the item's name.
        foreach (var text in new[] { "113 Stockist " + tag, "Opening Stock", "Purchases", "Sales", "114 Tea " + tag })
            Assert.Contains(text, sheet);
        // The item's row (its cells' texts in order): its name, opening stock and the month's purchases (30 + 6).
        Assert.Matches($"<t>114 Tea {tag}</t></si><si><t>7</t></si><si><t>36(\\.0+)?</t>", sheet);
    }

    [Fact]
    public async Task ManualStockSalesExcelAsksForADistributor()
    {
        using var browser = await Screen("30.000", "3135.000", "ManualStockSalesExcel.aspx");
        // "--Select--" is the dropdown's entry for no distributor, so the page asks for one
        // instead of building a sheet.
        var page = await browser.Post("btnCreateExcel", ("ddlStockSales", "--Select--"));
        Assert.Contains("Select Distributor", page);
    }
}
