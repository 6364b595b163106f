/*
 * Drives five report pages through a scripted browser logged in as admin, after writing each
 * test's users, outlets, items, sales, orders and scheme files straight into the database or the
 * scheme data folder. Each fact makes a random tag and puts it into names and ids, so its
 * assertions look only for its own rows. OpenFromMenu checks that a menu tile points at the page
 * before loading it. Each report grid is then matched by regular expressions over the returned
 * HTML, and an export must contain a tagged name.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 078, second half: Packwise Availability (1785), Scheme Impact (1786), Compliance (1787), Shipment Summary (1788)
// and Trend Analysis (1789), all under Reports. Sales, salesmen's orders and schemes are written by the tests.
public class Part078bTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Draws from 1,000,000 up to int.MaxValue and left-pads with zeros to 15 characters, so ids
    /// match the admin's 15-digit form and still parse as an int where an order needs one;
    /// Substring(8) of it gives a seven-character tag.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Opens the menu group, presses the tile and asserts that the reply scripts a jump to the
    /// expected page, which fails the test if the tile points elsewhere; only then is the page
    /// itself loaded.
    /// </summary>
    static async Task<Browser> OpenFromMenu(string tile, string page)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains($"go('{page}')", await browser.Post("Btn-" + tile));
        await browser.Open(page);
        return browser;
    }

    // A salesman under the admin with outlets allocated to him (of the given area and class); returns their ids.
    static (string Salesman, string[] Outlets) SalesmanWithOutlets(string tag, int count, string area = "", string classId = "", string parent = "000000000000001")
    {
        // The same id and name go to UserMaster and PUSER, and OrganizationTree places the
        // salesman under parent, which is the admin unless a manager is passed.
        string salesman = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO PUSER (UserId, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1);" +
            "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)", salesman, "078b Salesman " + tag, parent);
        var outlets = new string[count];
        for (int i = 0; i < count; i++)
        {
            outlets[i] = NewId();
            // Each outlet is allocated to the salesman under division "8" plus the tag; the pack
            // test's items carry that same division.
            Run("INSERT INTO PCustomer (CustomerId, Party, Area, CustomerClassId, CustomerClass) VALUES (@p0, @p1, @p2, @p3, @p4);" +
                "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p5, @p6)",
                outlets[i], "078b Outlet " + tag + i, area, classId, "078b Class " + tag, "8" + tag, salesman);
        }
        return (salesman, outlets);
    }

    /// <summary>
    /// Every row gets FreeQuantity 1, so a report summing free units counts one per sale row.
    /// </summary>
    static void Sale(string distributor, string voucher, string date, string customer, string item, decimal quantity) =>
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)",
            distributor, voucher, DateTime.Parse(date), customer, item, quantity);

    [Fact]
    public async Task PackwiseAvailabilityShowsTheShareOfOutletsBuyingEachPack()
    {
        var tag = NewId().Substring(8);
        var (salesman, outlets) = SalesmanWithOutlets(tag, 2, classId: "9" + tag);
        string small = NewId(), large = NewId();
        Run("INSERT INTO PItem (ItemId, Item, ItemSize, BrandId, Brand, DivisionId) VALUES (@p0, @p1, @p2, @p4, @p5, @p6), (@p7, @p8, @p3, @p4, @p5, @p6)",
            small, "078b Small " + tag, "078b 500ML " + tag, "078b 1L " + tag, "7" + tag, "078b Brand " + tag, "8" + tag, large, "078b Large " + tag);
        // All sales fall under distributor "6" plus the tag; voucher V1 holds two item lines for
        // the first outlet.
        Sale("6" + tag, "V1", "2026-01-05", outlets[0], small, 5);
        Sale("6" + tag, "V1", "2026-01-05", outlets[0], large, 2);
        Sale("6" + tag, "V2", "2026-01-09", outlets[1], small, 3);
        Sale("6" + tag, "V3", "2026-02-09", outlets[1], large, 3);
        using var browser = await OpenFromMenu("1785.000", "PackwiseAvailabilityReport.aspx");
        // The salesman list shows names in upper case, hence the upper-case match.
        Assert.Contains(">078B SALESMAN " + tag + "<", browser.Html);
        // Posting back from the salesman list fills the brand list, which must hold the tagged
        // brand before Generate can select it.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUser"), ("ddlUser", salesman));
        Assert.Contains(">078b Brand " + tag + "<", page);
        page = await browser.Post("btnGenerate", ("ddlUser", salesman), ("ddlBrand", "7" + tag), ("txtFromDt", "01-Jan-2026"), ("txtToDt", "31-Jan-2026"));
        // Both outlets bought the 500ML pack in January, one the 1L (the other's 1L came in February).
        Assert.Matches("078b 1L " + tag + "\\s*</td>(<td[^>]*>\\s*2\\s*</td>)(<td[^>]*>\\s*1\\s*</td>)<td[^>]*>\\s*50\\.00\\s*</td>", page);
        // The share is buyers over the salesman's two outlets times 100: 1 of 2 gives 50.00 and 2
        // of 2 gives 100.00.
        Assert.Matches("078b 500ML " + tag + "\\s*</td>(<td[^>]*>\\s*2\\s*</td>)(<td[^>]*>\\s*2\\s*</td>)<td[^>]*>\\s*100\\.00\\s*</td>", page);
        Assert.Contains("078b 500ML " + tag, Browser.FileText(await browser.PostForPopupFile("btnExportToExcel")));
    }

    [Fact]
    public async Task PackwiseAvailabilityWithoutASalesmanAsksForOne()
    {
        using var browser = await OpenFromMenu("1785.000", "PackwiseAvailabilityReport.aspx");
        // Nothing is posted, so the salesman list keeps its default and the page refuses to
        // generate.
        Assert.Contains("Please select valid Salesman.", await browser.Post("btnGenerate"));
    }

    // The claims service stand-in (stubs/proclaimz) holds one JSON file a scheme in its data folder.
    static void ClaimsScheme(string tag)
    {
        // Each call writes one file, named by a random scheme id, into the folder given by
        // PROCLAIMZ_DATA and creates the folder first; the parent and child beneficiaries carry
        // targets in different months.
        var id = Random.Shared.Next(1000000, int.MaxValue);
        var folder = Environment.GetEnvironmentVariable("PROCLAIMZ_DATA");
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, id + ".json"), $$"""
            { "SchemeId": {{id}}, "SchemeName": "078b Scheme {{tag}}",
              "Beneficiaries": [ { "BeneficiaryId": "P{{tag}}", "BeneficiaryName": "078b Parent {{tag}}", "ParentId": "" },
                                 { "BeneficiaryId": "C{{tag}}", "BeneficiaryName": "078b Child {{tag}}", "ParentId": "P{{tag}}" } ],
              "Targets": [ { "BeneficiaryId": "P{{tag}}", "Date": "2026-05-10", "Target": 100, "Achievement": 50 },
                           { "BeneficiaryId": "C{{tag}}", "Date": "2026-06-30", "Target": 100, "Achievement": 100 },
                           { "BeneficiaryId": "C{{tag}}", "Date": "2026-07-01", "Target": 60, "Achievement": 60 } ] }
            """);
    }

    [Fact]
    public async Task SchemeImpactSumsEachSchemesTargetsOverTheMonths()
    {
        var tag = NewId().Substring(8);
        ClaimsScheme(tag);
        Run("INSERT INTO PostedTransaction (DistributorId, VoucherDate, SaleQuantity) VALUES (@p0, '2026-05-01', 1)", "6" + tag);
        Run("UPDATE PostedTransaction SET InvoiceYear = 2026 WHERE DistributorId = @p0", "6" + tag);
        using var browser = await OpenFromMenu("1786.000", "SchemeImpactReport.aspx");
        Assert.Contains(">May<", browser.Html);
        // May to June takes the parent's May target (100 set, 50 achieved) and the child's June
        // one (100, 100) but not July's: 200 set, 150 achieved, 150/200 = 75.
        var page = await browser.Post("btnGo", ("ddlFromMonth", "5"), ("ddlFromYear", "2026"), ("ddlToMonth", "6"), ("ddlToYear", "2026"));
        Assert.Matches("078b Scheme " + tag + "</td><td>2</td><td>200(\\.00)?</td><td>150(\\.00)?</td><td>75(\\.00)?</td>", page);
        // Export is an image button, so the post carries the click coordinates as .x and .y
        // fields.
        Assert.Contains("078b Scheme " + tag, Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"))));
        // No scheme has a target in August 2026.
        page = await browser.Post("btnGo", ("ddlFromMonth", "8"), ("ddlFromYear", "2026"), ("ddlToMonth", "8"), ("ddlToYear", "2026"));
        Assert.Contains("Data not found", page);
    }

    static void Order(string salesman, string customer, string when, string item)
    {
        var id = Random.Shared.Next(1000000, int.MaxValue);
        // EntityId takes the customer id as an int; the zero-padded ids parse because NewId stays
        // below int.MaxValue.
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p0, @p1, @p2, @p3)", id, int.Parse(customer), DateTime.Parse(when), salesman);
        // A null item leaves the order with no detail line; otherwise it gets one line of 4 small
        // units at rate 25.
        if (item != null) Run("INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, Rate) VALUES (@p0, @p1, 0, 4, 25)", id, item);
    }

    // The report needs its user to have an area (the admin has none), and takes a user's login from the address as
    // the salesmen's app opens it: a manager with an area, under the admin, with the screen's right (269's page checks
    // it for the user it has logged in); returns his id and the report's address.
    static async Task<(string Manager, Browser Browser)> ComplianceAsManager(string tag)
    {
        var manager = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive, Login, Password, AreaId) VALUES (@p0, @p1, 1, 1, @p2, '" + Db.Pw + "', 'A1');" +
            "INSERT INTO PUSER (UserId, Name, Type, IsActive) VALUES (@p0, @p1, 1, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001');" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1787, @p0, 0)",
            manager, "078b Manager " + tag, "m078b" + tag);
        // The admin reaches the page through the menu first; the next request logs the manager in
        // through the address.
        var browser = await OpenFromMenu("1787.000", "SelsalixMiniComplianceReport.aspx");
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m078b" + tag + "&password=pw");
        return (manager, browser);
    }

    [Fact]
    public async Task ComplianceReportShowsEachSalesmansDay()
    {
        var tag = NewId().Substring(8);
        var (manager, browser) = await ComplianceAsManager(tag);
        var (salesman, outlets) = SalesmanWithOutlets(tag, 2, parent: manager);
        string item = NewId();
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1)", item, "078b Item " + tag);
        // MAX(ID) for this salesman returns the new plan's id, and the detail row uses it to plan
        // the first outlet for that day.
        var plan = Run("INSERT INTO MJPMaster (ExecutiveID, MonthYear, IsActive) VALUES (@p0, '2026-02-01', 1); SELECT MAX(ID) FROM MJPMaster WHERE ExecutiveID = @p0", salesman);
        Run("INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID) VALUES (@p0, '2026-02-10', '2', @p1)", plan, outlets[0]);
        // The planned outlet orders 4 units at 25 at 09:00; the other outlet is called at 15:30 without an order line.
        Order(salesman, outlets[0], "2026-02-10 09:00", item);
        Order(salesman, outlets[1], "2026-02-10 15:30", null);
        // Reloaded once the salesman exists, so the executive list checked next includes him.
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m078b" + tag + "&password=pw");
        Assert.Contains(">078b Salesman " + tag + "<", browser.Html);
        var page = await browser.Post("btnGo", ("ddlExecutive", salesman), ("txtFromDate", "01-Feb-2026"), ("txtToDate", "28-Feb-2026"));
        // 4 units at 25 give 100.00; the first call at 09:00 and the last at 15:30 are 06:30:00
        // apart, and that gap is drawn in red.
        Assert.Matches("<td[^>]*>10 Feb 2026</td><td[^>]*>078b Salesman " + tag + "</td><td[^>]*>[^<]*</td>" +
            "<td[^>]*>1</td><td[^>]*>1</td><td[^>]*>1</td><td[^>]*>2</td><td[^>]*>1</td><td[^>]*>1</td><td[^>]*>4</td><td[^>]*>100.00</td><td[^>]*>100.00</td>" +
            "<td[^>]*>09:00:00</td><td[^>]*>15:30:00</td><td[^>]*color:Red[^>]*>06:30:00</td>", page);
        Assert.Contains("078b Salesman " + tag, Browser.FileText(await browser.PostForPopupFile("btnExcel")));
        // The browser comes out of a tuple rather than a using declaration, so it is disposed by
        // hand.
        browser.Dispose();
    }

    [Fact]
    public async Task ComplianceReportWithoutOrdersSaysSo()
    {
        var tag = NewId().Substring(8);
        var (manager, browser) = await ComplianceAsManager(tag);
        var (salesman, _) = SalesmanWithOutlets(tag, 1, parent: manager);
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m078b" + tag + "&password=pw");
        // Only the salesman is posted, so the dates keep the page's defaults, and with no orders
        // the page reports no records.
        Assert.Contains("Record not found..", await browser.Post("btnGo", ("ddlExecutive", salesman)));
        browser.Dispose();
    }

    [Fact]
    public async Task ShipmentSummaryTotalsABrandAliasByDistributorAndItem()
    {
        var tag = NewId().Substring(8);
        string item = NewId(), distributor = NewId();
        Run("INSERT INTO PItem (ItemId, Item, Brand, BrandAlias) VALUES (@p0, @p1, @p2, @p3); INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p4, @p5)",
            item, "078b Item " + tag, "078b Brand " + tag, "078b Alias " + tag, distributor, "078b Distributor " + tag);
        // Three rows across two vouchers: quantities 10 + 5 + 7 make 22, and one free unit per row
        // makes 3.
        Sale(distributor, "S1" + tag, "2026-01-05", "5" + tag, item, 10);
        Sale(distributor, "S1" + tag, "2026-01-05", "8" + tag, item, 5);
        Sale(distributor, "S2" + tag, "2026-01-07", "5" + tag, item, 7);
        using var browser = await OpenFromMenu("1788.000", "ShipmentSummary.aspx");
        Assert.Contains(">078b Brand " + tag + "<", browser.Html);
        // The list shows the brand name, but the value posted for it is the alias.
        var page = await browser.Post("btnDisplay", ("DropDownList1", "078b Alias " + tag));
        Assert.Matches("<td[^>]*>078b Distributor " + tag + "</td><td[^>]*>078b Item " + tag + "</td><td[^>]*>2</td><td[^>]*>22(\\.000)?</td><td[^>]*>3(\\.000)?</td>", page);
        Assert.Contains("078b Item " + tag, Browser.FileText(await browser.PostForPopupFile("btnExcel")));
        // The text export comes back as raw file bytes, read here as UTF-8.
        Assert.Contains("078b Item " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    [Fact]
    public async Task TrendAnalysisComparesThisYearWithLast()
    {
        var tag = NewId().Substring(8);
        var (_, outlets) = SalesmanWithOutlets(tag, 1, area: "078b Area " + tag);
        string item = NewId();
        Run("INSERT INTO PItem (ItemId, Item, Brand) VALUES (@p0, @p1, @p2)", item, "078b Item " + tag, "078b Brand " + tag);
        // To 15 Feb 2026, the financial year starting in April (FIRSTMONTH 4).
        Sale("6" + tag, "T1", "2026-02-10", outlets[0], item, 30);
        // This year to date gives 30 + 10 = 40 and last year to the same day gives 20 + 10 = 30, a
        // rise of 10 or 33.33 percent; the month alone compares 30 with 20, a rise of 10 or 50.00
        // percent.
        Sale("6" + tag, "T2", "2025-02-05", outlets[0], item, 20);
        Sale("6" + tag, "T3", "2025-06-01", outlets[0], item, 10);
        Sale("6" + tag, "T4", "2024-05-01", outlets[0], item, 10);
        using var browser = await OpenFromMenu("1789.000", "TrendAnalysis.aspx");
        var page = await browser.Post("btnGenerate", ("txtToDate", "15-Feb-2026"));
        Assert.Matches("078b Area " + tag + "</td><td align=left>078b Brand " + tag + "</td><td>30(\\.000)?</td><td>20(\\.000)?</td><td>10(\\.000)?</td><td>50\\.00</td>" +
            "<td>40(\\.000)?</td><td>30(\\.000)?</td><td>10(\\.000)?</td><td>33\\.33</td>", page);
        Assert.Contains("078b Brand " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExcel")));
    }
}
