/*
 * Covers four report screens reached from the Reports tile. These are factory dispatch,
 * achievement against a brand's monthly target, invoice-wise scheme slabs and month-by-month item
 * sales. Each test first writes its own rows with Sql under random 15-digit ids and a tag made
 * from their last eight characters. It then opens the screen with FromTheMenu, posts the screen's
 * buttons and matches grid cells with Browser.Cells. Where a screen exports, the test takes the
 * file name from the window.open script in the reply and downloads it. MakeInvoiceScheme builds a
 * scheme with slabs and three invoices whose expected totals the scheme tests check.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 031: Factory Dispatch Entry, Report Achievement, Scheme Report Distributor Invoice Wise and Sales Analysis
// (Reports). No page in the build makes the company's invoices, distributors, items, targets, schemes or sales, so
// the tests write theirs to the database stand-in.
public class Part031Tests
{
    /// <summary>
    /// Used as the UserId of the DistributorDivisionSalesman rows, tying each test distributor to
    /// that user.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Padded to 15 characters, e.g. 1234567 gives "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // Logged in, the Reports tile, then the screen's tile, which sends the browser to the page.
    static async Task<Browser> FromTheMenu(string screen, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        // The tile is posted as "Btn-" plus the screen's number, and its reply must contain go()
        // to the whole url, query string included.
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + screen));
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task FactoryDispatchEntryListsTheCompanysInvoices()
    {
        string dist = NewId(), item = NewId(), invoice = "P031-" + dist.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "031 Dist " + dist.Substring(7));
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, "031 Soap " + item.Substring(7));
        // 12 bought at 2.5 with 2 free gives the grid's 12.000, 2.000, 2.5000 and a value of 12 ×
        // 2.5 = 30.00.
        Sql("INSERT INTO CompanyPurchases (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, PurchaseQuantity, FreeQuantity, PriceToStockiest) VALUES (@p0, @p1, '2024-06-05', @p2, 'C1', 12, 2, 2.5)", dist, invoice, item);

        using var browser = await FromTheMenu("1310.000", "FactoryDispatchEntry.aspx");
        var page = await browser.Post("btnDisplay");
        Assert.Matches(Browser.Cells("031 Dist " + dist.Substring(7), invoice, "05 Jun 2024", "031 Soap " + item.Substring(7), "12.000", "2.000", "2.5000", "30.00"), page);
        // Excel opens the list as a file beside the page; Text sends it.
        var file = Regex.Match(await browser.Post("btnExcel"), @"window\.open\('([^']*_FactoryDispatchEntry_[^']*)'").Groups[1].Value;
        // SheetText gives the downloaded sheet's text, and ">invoice<" checks the invoice stands
        // alone in a cell.
        Assert.Contains(">" + invoice + "<", Browser.SheetText(await browser.Download(file)));
        // The Text button returns the file in the reply itself, so it is read with PostForFile
        // rather than a window.open link.
        Assert.Contains(invoice, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    [Fact]
    public async Task ReportAchievementShowsThePlanAgainstThePurchasesOfTheMonth()
    {
        string dist = NewId(), item = NewId(), brand = NewId(), tag = dist.Substring(7);
        var day = new DateTime(2019, 3, 15); // of a month typed into the boxes, not today's
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "031 Dist " + tag);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, "031 Soap " + tag, brand, "031 Brand " + tag);
        // The brand's target for March 2019 is 120.
        Sql("INSERT INTO DistributorPrimaryTarget (DistributorId, BrandId, Year, Month, Quantity) VALUES (@p0, @p1, @p2, @p3, 120)", dist, brand, day.Year, day.Month);
        // Bought that month 60 + 30, and 40 in the same month a year before.
        foreach (var (date, qty) in new[] { (day, 60), (day, 30), (day.AddYears(-1), 40) })
            Sql("INSERT INTO CompanyPurchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, 'P031', @p1, @p2, @p3)", dist, date, item, qty);

        using var browser = await FromTheMenu("1311.000", "ReportAchievement.aspx");
        // Purchases of that month are 60 + 30 = 90 against the target of 120, and 90 / 120 = 75.00
        // per cent. The 40 of March 2018 is left out.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "PerAchievement"), ("txtMonth", "3"), ("txtYear", "2019"));
        Assert.Matches(Browser.Cells("031 Dist " + tag, "031 Brand " + tag, "75.00", "75.00"), page);
        // The year-before view shows the 40 bought in March 2018.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "LastYear"));
        Assert.Matches(Browser.Cells("031 Dist " + tag, "031 Brand " + tag, "40.00", "40.00"), page);
        var file = Regex.Match(await browser.Post("btnExcel"), @"window\.open\('([^']*_SALESANALYSIS_[^']*)'").Groups[1].Value;
        Assert.Contains(">031 Brand " + tag + "<", Browser.SheetText(await browser.Download(file)));
        Assert.Contains("031 Brand " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    // An invoice-based scheme of the current financial year (from April) on an item of its own: slab 1 from 10 (1 free,
    // 2 per cent), slab 2 from 50 (6 free, 100 off); three invoices of a distributor of the administrator's.
    static (string Scheme, string Tag) MakeInvoiceScheme()
    {
        string dist = NewId(), item = NewId(), other = NewId(), customer = NewId(), tag = dist.Substring(7);
        var scheme = Random.Shared.Next(1000000, int.MaxValue);
        var today = DateTime.Today;
        // The financial year starts on 1 April. On 15 February 2025 the month is below 4, so the
        // start is 1 April 2024, while on 10 May 2025 it is 1 April 2025. The scheme then runs two
        // months from the start.
        var start = new DateTime(today.Month < 4 ? today.Year - 1 : today.Year, 4, 1);
        Sql("INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate, IsInvoiceBasedScheme) VALUES (@p0, @p1, '', @p2, @p3, 1)", scheme, "031 Scheme " + tag, start, start.AddMonths(2));
        // The item id is stored inside single quotes.
        Sql("INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p0, 'ITEM', @p1)", scheme, "'" + item + "'");
        // Slab 1 applies from 10 units with 1 free and a 'P' discount of 2, and slab 2 below
        // applies from 50 with 6 free and an 'A' discount of 100.
        Sql("INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@p0, 1, 10, 1, 'P', 2)", scheme);
        Sql("INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@p0, 2, 50, 6, 'A', 100)", scheme);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "031 Dist " + tag);
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P031', @p1)", dist, Admin);
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, "031 Shop " + tag);
        // A: 8 + 4 of the item (and 100 of another), 1 free; B: 60, 5 free; C: 5. All at 10.
        foreach (var (voucher, day, itemId, qty, free) in new[] { ("A", 5, item, 8, 1), ("A", 5, item, 4, 0), ("A", 5, other, 100, 0), ("B", 6, item, 60, 5), ("C", 7, item, 5, 0) })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 10)",
                dist, "P031" + voucher, start.AddDays(day), customer, itemId, qty, free);
        // Returned as text because it is the option value posted as ddlScheme.
        return (scheme.ToString(), tag);
    }

    [Fact]
    public async Task SchemeReportDistributorInvoiceWiseGivesEachInvoiceItsSlab()
    {
        var (scheme, tag) = MakeInvoiceScheme();
        using var browser = await FromTheMenu("1312.000", "SchemeReportDistributorInvoiceWise.aspx");
        Assert.Contains($"<option value=\"{scheme}\">031 Scheme {tag}</option>", browser.Html);

        var page = await browser.Post("btnGenerate", ("ddlScheme", scheme));
        // Cells joined with ".*" match the invoice and, further on, its figures. Invoice A has 8 +
        // 4 = 12 of the scheme item, and the other item's 100 is not counted. Those 12 units at 10
        // give 120.00, which reaches slab 1, with 1 due against 1 given and 2 per cent of 120 =
        // 2.40.
        Assert.Matches(Browser.Cells("1", "031 Dist " + tag, "P031A") + ".*" + Browser.Cells("031 Shop " + tag, "12.00", "1.00", "120.00", "1", "1.00", "2.40", "0.00"), page);
        // Invoice B has 60 units, which reach slab 2. That gives 600.00, a discount of 100.00, and
        // 6 free due against 5 given, hence -1.00.
        Assert.Matches(Browser.Cells("P031B") + ".*" + Browser.Cells("60.00", "5.00", "600.00", "2", "6.00", "100.00", "-1.00"), page);
        // Invoice C's 5 units are below slab 1, so its slab cell is blank and its figures are
        // zero.
        Assert.Matches(Browser.Cells("P031C") + ".*" + Browser.Cells("5.00", "0.00", "50.00", "", "0.00", "0.00", "0.00"), page);
        // The totals are 12 + 60 + 5 = 77 units, 6 free given, 770.00, 1 + 6 = 7 free due and 2.40
        // + 100 = 102.40 discount.
        Assert.Matches(Browser.Cells("GRANDTOTAL", "", "", "", "77.00", "6.00", "770.00", "", "7.00", "102.40", "-1.00"), page);

        await browser.Post("btnBack");
        page = await browser.Post("btnGenerateReport", ("ddlScheme", scheme));
        // The distributor summary shows 3 invoices, 2 of which reached a slab. "(?i)" makes the
        // match ignore case.
        Assert.Matches("(?i)" + Browser.Cells("031 Dist " + tag, "3", "2", "77.00", "6.00", "7.00", "102.40"), page);
        var file = Regex.Match(await browser.Post("exportToExcel", ("ddlScheme", scheme)), @"window\.open\('([^']*_DistribuorInvoiceWiseSchemeReport_[^']*)'").Groups[1].Value;
        Assert.Contains(">031 Dist " + tag + "<", Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task SchemeReportDistributorInvoiceWiseAsksForAScheme()
    {
        using var browser = await FromTheMenu("1312.000", "SchemeReportDistributorInvoiceWise.aspx");
        // Generating without a scheme posted gives the prompt instead of a report.
        Assert.Contains("Please Select Scheme Name.", await browser.Post("btnGenerate"));
    }

    [Fact]
    public async Task SalesAnalysisSumsTheItemsSalesMonthByMonthForTheDatesChosen()
    {
        string dist = NewId(), item = NewId(), tag = dist.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "031 Dist " + tag);
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P031', @p1)", dist, Admin);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, "031 Soap " + tag);
        // 2031: January 10, February 5 + 15, March 40, April 99 (after the dates chosen).
        foreach (var (date, qty) in new[] { ("2031-01-10", 10), ("2031-02-03", 5), ("2031-02-20", 15), ("2031-03-31", 40), ("2031-04-01", 99) })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'P031', @p1, @p2, @p3)", dist, DateTime.Parse(date), item, qty);

        // FromTheMenu checks the tile's go() names this url with its query string.
        using var browser = await FromTheMenu("1313.000", "SalesAnalysis_NewDesign.aspx?MenuId=3100&Menu=Sales+Analysis");
        Assert.Contains("name=\"Btn-3101\"", browser.Html);
        // The sub-report's tile opens the item-wise monthly view.
        Assert.Contains("Item Wise Monthly Sales", await browser.Post("Btn-3101"));
        // From 1 January to 31 March 2031 gives January 10, February 5 + 15 = 20 and March 40,
        // because 31 March is inside the range. The 99 of 1 April is outside it, so the total is
        // 70.
        var page = await browser.Post("btnGenerate", ("txtFromDay", "1"), ("txtFromMonth", "1"), ("txtFromYear", "2031"), ("txtToDay", "31"), ("txtToMonth", "3"), ("txtToYear", "2031"));
        Assert.Matches("<td>Item</td><td>Jan-2031</td><td>Feb-2031</td><td>Mar-2031</td><td>TOTAL</td>", page);
        Assert.Matches(Browser.Cells("031 Soap " + tag, "10.000", "20.000", "40.000", "70.000"), page);
        // The export posts the same date boxes again, and the file name holds the sub-report's
        // title, spaces included.
        var file = Regex.Match(await browser.Post("btnExcel", ("txtFromDay", "1"), ("txtFromMonth", "1"), ("txtFromYear", "2031"), ("txtToDay", "31"), ("txtToMonth", "3"), ("txtToYear", "2031")),
            @"window\.open\('([^']*_Item Wise Monthly Sales_[^']*)'").Groups[1].Value;
        Assert.Contains(">031 Soap " + tag + "<", Browser.SheetText(await browser.Download(file)));
    }
}
