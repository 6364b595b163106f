/*
 * Tests four admin screens reached from menu tiles: a brand and item contribution form, a geo
 * lookup key list with export, a comparison of dealer ABC classes across two months, and a
 * salesman time sheet with export. Each test writes its own rows through Db.Named, marked with a
 * random tag or id so they can be found among other data. It then posts the page's buttons and
 * matches the rendered HTML or the downloaded sheet. Contribution is shared setup for the two
 * contribution tests and returns the open browser, which each of those tests disposes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 026's screens, each opened from the menu (Database/Data/ControlMaster.sql, 1260-1263). No page in the build
// makes what these screens read, so the tests write it to the database stand-in.
public class Part026Tests
{
    /// <summary>
    /// Rows tied to this id, as an OrganizationTree parent or a UserAreaMapping user, place the
    /// test's salesmen and areas under the logged-in admin.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Ten upper-case hex characters from a new Guid; each test adds its own prefix (026P, 026G,
    /// 026A, 026T), so names from different tests and runs stay apart.
    /// </summary>
    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

    /// <summary>
    /// A random number from 1000000 upward, left-padded with zeros to 15 characters.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Logs in as admin and opens a screen from its group's tile on the menu.
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A brand of two items: the distributor's brand share and the items' shares (summing to 100) are saved for the month.
    static async Task<(Browser, string, string, string, string)> Contribution()
    {
        var tag = "026P" + Tag();
        string brand = NewId(), first = NewId(), second = NewId(), dealer = NewId();
        Run("INSERT INTO PItem (ItemId, Item, BrandId, IsActive) VALUES (@Id, @Name, @B, 1)", ("@Id", first), ("@Name", tag + " a"), ("@B", brand));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, IsActive) VALUES (@Id, @Name, @B, 1)", ("@Id", second), ("@Name", tag + " b"), ("@B", brand));
        // Opens the screen through its tile with empty query values first, then loads it directly
        // with brand, dealer, financial year and month filled in.
        var browser = await Screen("10.000", "1260.000", "DistributorProductContributionDetails.aspx?BId=&DId=&FYear=&Month=");
        var page = await browser.Open($"DistributorProductContributionDetails.aspx?BId={brand}&DId={dealer}&FYear=2024-2025&Month=4");
        // The asserts look for " A" and " B", so the page shows the inserted " a" and " b" item
        // names in upper case.
        Assert.Contains(tag + " A", page);
        Assert.Contains(tag + " B", page);
        // The dealer id is never inserted as a distributor; it exists only in the query string and
        // in the rows the page saves.
        return (browser, tag, dealer, first, second);
    }

    /// <summary>
    /// Collects the posted names of every box ending in txtItemRate, in page order; the save test
    /// relies on the first box belonging to the first item.
    /// </summary>
    static string[] RateBoxes(string page) =>
        System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Regex.Matches(page, "name=\"([^\"]*txtItemRate)\""), m => m.Groups[1].Value));

    [Fact]
    public async Task DistributorProductContributionDetailsSavesTheBrandAndItemShares()
    {
        var (browser, tag, dealer, first, second) = await Contribution();
        // Disposes the browser that Contribution returned when the test ends.
        using var _ = browser;
        var boxes = RateBoxes(browser.Html);
        // 40 is the brand share; 70 + 30 = 100 is the item total the page requires.
        await browser.Post("btnSave", ("txtBrandPer", "40"), (boxes[0], "70"), (boxes[1], "30"));
        // Looks up the first item's row using every column the page should set, so the financial
        // year, month 4 of year 2024 and brand rate 40 are all checked at once.
        Assert.Equal(70m, Convert.ToDecimal(Run("SELECT ITEMRATE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @D AND ITEMID = @I AND FINANCIALYEAR = '2024-2025' AND MONTH = 4 AND YEAR = 2024 AND BRANDRATE = 40", ("@D", dealer), ("@I", first))));
        Assert.Equal(30m, Convert.ToDecimal(Run("SELECT ITEMRATE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @D AND ITEMID = @I", ("@D", dealer), ("@I", second))));
    }

    [Fact]
    public async Task DistributorProductContributionDetailsWantsTheItemSharesToMakeAHundred()
    {
        var (browser, tag, dealer, first, second) = await Contribution();
        using var _ = browser;
        var boxes = RateBoxes(browser.Html);
        // 50 + 30 = 80, short of 100, so the save is refused and the count below stays at zero for
        // the dealer.
        Assert.Contains("The total sum of percentage should be 100.", await browser.Post("btnSave", ("txtBrandPer", "40"), (boxes[0], "50"), (boxes[1], "30")));
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @D", ("@D", dealer))));
    }

    [Fact]
    public async Task GeoLocationConfigurationFindsTheKeysAndExportsThem()
    {
        var tag = "026G" + Tag();
        // Inserts without a column list, which only succeeds if the table has exactly these two
        // columns: key and value.
        Run("INSERT INTO GeoLocationLookupConfiguration VALUES (@K, 'City,Pin')", ("@K", tag + "-Home"));
        Run("INSERT INTO GeoLocationLookupConfiguration VALUES (@K, 'State')", ("@K", tag + "-Work"));
        using var browser = await Screen("60.000", "1261.000", "GeoLocationConfiguration.aspx");
        // Both keys only start with the tag, so finding both by searching the tag shows the key
        // box does not need an exact match.
        var page = await browser.Post("btnGo", ("txtkey", tag));
        Assert.Contains($"<td>{tag}-Home</td><td>City,Pin</td>", page);
        Assert.Contains($"<td>{tag}-Work</td><td>State</td>", page);
        // The export answers with a window.open script naming a .xls file that contains
        // _GeoLocationConfiguration_.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_GeoLocationConfiguration_[^']*\\.xls)'").Groups[1].Value;
        var sheet = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains("Geo Location Configuration", sheet);
        Assert.Contains(tag + "-Work", sheet);
    }

    // Three dealers of a division of the test's own in an area under one of admin's: in February one sells most
    // (A), one some (B), one little (C); in March up to the 15th the order turns round (a later sale is not counted).
    [Fact]
    public async Task JNJABCDealerStatusComparesTheDealersClassesWithTheMonthBefore()
    {
        var tag = "026A" + Tag();
        string top = NewId(), area = NewId(), division = NewId(), item = NewId();
        // Maps the admin to the id top; the dealers' area then lists top and itself as parents,
        // which places it under the admin.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @A)", ("@U", Admin), ("@A", top));
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @N, @P)", ("@A", area), ("@N", tag), ("@P", top + "," + area));
        Run("INSERT INTO PItem (ItemId, Item, DivisionId, Division, IsActive) VALUES (@Id, @Id, @D, @N, 1)", ("@Id", item), ("@D", division), ("@N", tag + " Division"));
        // Each tuple is (name, February, March) quantities, and each month sums to 100: One falls
        // from 80 to 5, Two stays at 15, Three rises from 5 to 80.
        var sales = new[] { ("One", 80, 5), ("Two", 15, 15), ("Three", 5, 80) };
        foreach (var (name, february, march) in sales)
        {
            var dealer = NewId();
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Id, @N, @A, 1)", ("@Id", dealer), ("@N", tag + " " + name), ("@A", area));
            Run("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@Id, @D, 1)", ("@Id", dealer), ("@D", division));
            // The extra 1000 on the 20th falls after the 15th that the report runs to, so counting
            // it would raise every dealer's March figure.
            foreach (var (day, quantity) in new[] { ("20240210", february), ("20240312", march), ("20240320", 1000) })
                Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@D, @V, @Day, @I, @Q)", ("@D", dealer), ("@V", NewId()), ("@Day", day), ("@I", item), ("@Q", quantity));
        }
        using var browser = await Screen("35.000", "1262.000", "JNJABCDealerStatus.aspx");
        Assert.Contains($">{tag} Three</option>", browser.Html);
        Assert.Contains($"<option value=\"{division}\">{tag} Division</option>", browser.Html);
        // Posting the placeholder "Select Distributor" asks for every dealer of the division; the
        // From Date makes March the month, with February shown beside it.
        var page = await browser.Post("btnGo", ("ddlDistributor", "Select Distributor"), ("ddlDivision", division), ("txtFromDate", "15-Mar-2024"));
        Assert.Contains("Feb 2024", page);
        Assert.Contains("Mar 2024", page);
        // Matches lazily from the dealer's name cell to the first closing tr, so each match holds
        // one row.
        string Row(string name) => Regex.Match(page, "<td align=left>" + tag + " " + name + "</td>.*?</tr>").Value;
        // One: 80 is class A in February and 5 is class C in March, shown as -Change; Two stays B
        // with 15 (Same); Three moves from C to A (+Change).
        Assert.Matches("^<td align=left>[^<]* One</td><td >80(\\.0+)?</td><td align=left>A</td><td >5(\\.0+)?</td><td align=left>C</td><td[^>]*>-Change</td>", Row("One"));
        Assert.Matches("<td align=left>B</td><td >15(\\.0+)?</td><td align=left>B</td><td[^>]*>Same</td>", Row("Two"));
        Assert.Matches("<td align=left>C</td><td >80(\\.0+)?</td><td align=left>A</td><td[^>]*>\\+Change</td>", Row("Three"));
        var file = Regex.Match(await browser.Post("btnExportExcel", ("ddlDistributor", "Select Distributor"), ("ddlDivision", division), ("txtFromDate", "15-Mar-2024")),
            @"window\.open\('([^']*_Month_on_month_comp_ABC_[^']*\.xls)'").Groups[1].Value;
        // SheetText gives the downloaded sheet's text, where the dealer's name appears as cell
        // content.
        Assert.Contains(">" + tag + " Three<", Browser.SheetText(await browser.Download(file)));
    }

    // A salesman under admin with two outlets: one billed twice on a day (09:30 and 11:00), one once the next day.
    [Fact]
    public async Task SelsalixMiniSalesmanTimeSheetShowsTheSalesmansOutletsAndTimes()
    {
        var tag = "026T" + Tag();
        string salesman = NewId(), first = NewId(), second = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", salesman), ("@Name", tag + " Salesman"));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@U, @P)", ("@U", salesman), ("@P", Admin));
        // Both outlets share one beat name, and each is tied to the salesman under its own random
        // division.
        foreach (var (customer, name) in new[] { (first, "First"), (second, "Second") })
        {
            Run("INSERT INTO PCustomer (CustomerId, Party, Area) VALUES (@C, @N, @A)", ("@C", customer), ("@N", tag + " " + name), ("@A", tag + " Beat"));
            Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@C, @D, @U)", ("@C", customer), ("@D", NewId()), ("@U", salesman));
        }
        // Sales rows carry only outlet, voucher, time and quantity: the first outlet is billed at
        // 09:30 and 11:00, the second at 10:15 on the next day.
        foreach (var (customer, time) in new[] { (first, "2024-03-04 09:30"), (first, "2024-03-04 11:00"), (second, "2024-03-05 10:15") })
            Run("INSERT INTO Sales (CustomerId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@C, @V, @D, 5)", ("@C", customer), ("@V", NewId()), ("@D", DateTime.Parse(time)));
        using var browser = await Screen("35.000", "1263.000", "SelsalixMiniSalesmanTimeSheet.aspx");
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlSalesman", salesman), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        // Each row gives the first and last bill of the day in SQL Server's default datetime text,
        // with space-padded day and hour; 09:30 to 11:00 gives 90 minutes and 2 bills, and a
        // single bill gives 0 and 1.
        Assert.Contains($"<td>04 Mar 2024</td><td>Monday</td><td>{tag} First</td><td>{tag} Beat</td><td>Mar  4 2024  9:30AM</td><td>Mar  4 2024 11:00AM</td><td>90</td><td>2</td>", page);
        Assert.Contains($"<td>05 Mar 2024</td><td>Tuesday</td><td>{tag} Second</td><td>{tag} Beat</td><td>Mar  5 2024 10:15AM</td><td>Mar  5 2024 10:15AM</td><td>0</td><td>1</td>", page);
        Assert.Contains("myFunction('Billed')", page);
        // btnExport.x and .y are posted because the page treats the export as an image-button
        // click, which sends the click coordinates.
        var file = Regex.Match(await browser.Post("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"), ("ddlSalesman", salesman), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024")),
            @"window\.open\('(ManualExcelsheet/[^']*_ExecutiveTimeSheet_[^']*\.xls)'").Groups[1].Value;
        var sheet = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains($"<td align=left>{tag} Second</td>", sheet);
        Assert.Contains("<td align=left>Mar  4 2024  9:30AM</td><td align=left>Mar  4 2024 11:00AM</td>", sheet);  // the bill times whole
    }

    // Export before any Go in the session leaves the page as it was instead of failing.
    [Fact]
    public async Task SelsalixMiniSalesmanTimeSheetExportBeforeGoKeepsThePage()
    {
        using var browser = await Screen("35.000", "1263.000", "SelsalixMiniSalesmanTimeSheet.aspx");
        // With no Go run, the form stays on the page and no window.open appears.
        var page = await browser.Post("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"));
        Assert.Contains("id=\"btnGo\"", page);
        Assert.DoesNotContain("window.open", page);
    }

    [Fact]
    public async Task SelsalixMiniSalesmanTimeSheetAsksForASalesman()
    {
        using var browser = await Screen("35.000", "1263.000", "SelsalixMiniSalesmanTimeSheet.aspx");
        // Posting Go with no salesman chosen brings the page's prompt instead of a report.
        Assert.Contains("Please select Salesman", await browser.Post("btnGo"));
    }
}
