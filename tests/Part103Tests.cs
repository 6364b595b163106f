/*
 * Checks four reports of the market performance page. Each test writes a region, its distributors,
 * outlets, items and sales, then compares the report's HTML rows cell by cell with totals worked
 * out from those sales. Report logs in, opens the page through the Reports menu and picks a
 * report, which the page records in a hidden field. A test then posts the region to fill the
 * dealer list, and posts Go with the day and any class and zone. Region, Outlet, Item and Sale
 * write rows through Run, each statement on its own connection. Two tests check that Go is refused
 * without a region or a customer class.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 103: Market Performance Reports (MarketPerformanceReports.aspx, Reports, 2030). Its Market Share Performance
// report: a region's distributors' sales of a brand in the month and the year up to the chosen day, and their shares;
// its Wallbay Market Share, Large Group Market Initiative and Consolidated reports. The sales are written to the
// database stand-in in a year no other test uses (the wall bay report runs up to today).
public class Part103Tests
{
    /// <summary>
    /// The administrator's id; each region gets a UserAreaMapping from it to a new top area,
    /// placing the region's area under the admin.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// The opening tag of every report cell. Expected rows are built from it, so it must match the
    /// page's markup character for character.
    /// </summary>
    const string Td = "<td style='padding:5px' align=left>";

    static void Run(string sql, params object[] values)
    {
        // The server port comes from SQL_PORT when set, otherwise 1433.
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// At least seven random digits padded with zeros to 15 characters; Substring(9) of an id gives
    /// its last six digits and Substring(12) its last three.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> MarketShareReport() => Report("btnMarketSharePerformance", "1");

    /// <summary>
    /// Logs in and opens the Reports group, checking that the tile calls go with this page. It then
    /// opens the page, which must ask for a region, and presses the report's button. The answer
    /// must carry kind in hdnMarketShareReportId, the value the test expects for that report.
    /// </summary>
    static async Task<Browser> Report(string button, string kind)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('MarketPerformanceReports.aspx')", await browser.Post("Btn-2030.000"));
        Assert.Contains("Select Region", await browser.Open("MarketPerformanceReports.aspx"));
        Assert.Contains("name=\"hdnMarketShareReportId\" value=\"" + kind + "\"", await browser.Post(button));
        return browser;
    }

    // Two dealers of the region sell the brand in March (300 and 100) and one in January (200); sales after the day,
    // in the year before and of a dealer of another region are left out.
    [Fact]
    public async Task MarketShareShowsEachDealersMonthAndYearShareOfTheBrand()
    {
        string top = NewId(), area = NewId(), region = NewId(), other = NewId(), d1 = NewId(), d2 = NewId(), d3 = NewId(), item = NewId(), brand = NewId();
        // The last six digits of d1 follow the prefix, as in 103M456789, and start every name, so
        // this run's rows can be found on the page.
        var tag = "103M" + d1.Substring(9);
        // The region exists through its area's AreaLevelMaster row; the area is placed under a new
        // top area mapped to the admin.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " Region");
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        // D3 carries a region id that has no area row, so it belongs to another region.
        foreach (var (d, name, r) in new[] { (d1, " D1", region), (d2, " D2", region), (d3, " D3", other) })
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", d, tag + name, area, r);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        // With a price of 1, the expected amounts equal the quantities. Up to 20 Mar 2036, March
        // has D1 300 and D2 100, and the year has D1 300 + 200 = 500 and D2 100. D1's 50 on 21
        // Mar, D2's 70 in 2035 and D3's 900 must not count.
        foreach (var (d, date, qty) in new[] { (d1, "2036-03-05", 300), (d2, "2036-03-20", 100), (d1, "2036-01-10", 200), (d1, "2036-03-21", 50), (d2, "2035-12-10", 70), (d3, "2036-03-05", 900) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'P103', @p1, @p2, @p3, 1)", d, DateTime.Parse(date), item, qty);

        using var browser = await MarketShareReport();
        // Posting the region fills the distributor list with that region's dealers only.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        Assert.Contains("<option value=\"" + d2 + "\">" + tag + " D2</option>", page);
        Assert.DoesNotContain(tag + " D3", page);
        page = await browser.Post("btnGo", ("ddlState", region), ("txtToDate", "20-Mar-2036"));
        // 20 Mar is both the chosen day and the date of the latest counted sale.
        Assert.Contains("<label>Data updated till 20-Mar-2036</label>", page);
        Assert.Contains("<label>Market Share Performance</label>", page);
        // Month shares: 300 of 400 is 75.00 and 100 of 400 is 25.00. Year shares: 500 of 600 is
        // 83.33 and 100 of 600 is 16.67. The brand cell spans both dealers' rows with rowspan 2.
        Assert.Contains("<tr class='TableCell'>" + Td + tag + " D1</td><td style='padding:5px' align=left rowspan= \"2\" >" + tag + " Brand</td>" +
            Td + "300.00</td>" + Td + "75.00</td>" + Td + "500.00</td>" + Td + "83.33</td></tr>", page);
        // D2's row has no brand cell, since the cell in the row above spans it.
        Assert.Contains("<tr class='TableCell'>" + Td + tag + " D2</td>" + Td + "100.00</td>" + Td + "25.00</td>" + Td + "100.00</td>" + Td + "16.67</td></tr>", page);
        Assert.DoesNotContain(tag + " D3", page);
        // Exports by posting an image button click with its x and y; the file path is taken from
        // the window.open script, and the file must name D1.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("__EVENTARGUMENT", ("ImageButton1.x", "1"), ("ImageButton1.y", "1")), "window.open\\('([^']*_MarketSharePerformanceReport_[^']*)'").Groups[1].Value;
        Assert.Contains(tag + " D1", System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    // A region with its area, the admin's, and its distributors (tag + " D1", " D2"...).
    static void Region(string tag, string region, params string[] dealers)
    {
        // Each call maps the admin to its own new top area, so regions of different tests do not
        // share an area.
        string top = NewId(), area = NewId();
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " Region");
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        // Dealers are named by position: the first tag + " D1", the second tag + " D2".
        for (int i = 0; i < dealers.Length; i++)
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dealers[i], tag + " D" + (i + 1), area, region);
    }

    /// <summary>
    /// Class and zone names are built from the outlet name's first eight characters and the ids'
    /// last three. For example, "103L123456 O1" with a class id ending in 789 gives "103L1234 Class
    /// 789". The name needs at least eight characters and each id at least thirteen.
    /// </summary>
    static void Outlet(string id, string name, string dealer, string classId, string zoneId) =>
        Run("INSERT INTO PCustomer (CustomerId, Party, DefaultDistributorId, CustomerClassId, CustomerClass, OctroiZoneId, OctroiZone, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 1)",
            id, name, dealer, classId, name.Substring(0, 8) + " Class " + classId.Substring(12), zoneId, name.Substring(0, 8) + " Zone " + zoneId.Substring(12));

    /// <summary>
    /// Price is 1 and value is the quantity, so the report's amounts equal the values written.
    /// </summary>
    static void Sale(string dealer, string outlet, DateTime date, string item, int value) =>
        Run("INSERT INTO Sales (DistributorId, CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, 'P103', @p2, @p3, @p4, 1)", dealer, outlet, date, item, value);

    /// <summary>
    /// The brand takes the given name, and its item takes name + " Item".
    /// </summary>
    static void Item(string item, string brand, string name) =>
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, name + " Item", brand, name);

    // The wall bay report runs up to today: an outlet with a wall bay buys two brands from its distributor today
    // (300 and 100); its purchase of the year before and an outlet without a wall bay are left out.
    [Fact]
    public async Task WallbayMarketShareShowsEachBrandsShareOfTheWallBayOutletsPurchases()
    {
        string region = NewId(), d1 = NewId(), o1 = NewId(), o2 = NewId(), i1 = NewId(), i2 = NewId(), b1 = NewId(), b2 = NewId();
        var tag = "103W" + d1.Substring(9);
        Region(tag, region, d1);
        // Both outlets buy from D1, but only o1 gets a PWallBay row, of size 12.5.
        Outlet(o1, tag + " Bay Outlet", d1, NewId(), NewId());
        Outlet(o2, tag + " Plain Outlet", d1, NewId(), NewId());
        Run("INSERT INTO PWallBay (AssetId, CustomerId, WallBayDescription, WallBaySize) VALUES (@p0, @p1, 'Bay', 12.5)", NewId(), o1);
        Item(i1, b1, tag + " Brand A");
        Item(i2, b2, tag + " Brand B");
        // Today, Brand A 300 and Brand B 100 make 400, giving shares of 75.00 and 25.00. A's 70 a
        // year ago and o2's 500 must not count.
        Sale(d1, o1, DateTime.Today, i1, 300);
        Sale(d1, o1, DateTime.Today, i2, 100);
        Sale(d1, o1, DateTime.Today.AddYears(-1), i1, 70);
        Sale(d1, o2, DateTime.Today, i1, 500);

        using var browser = await Report("btnWallbayMarketShare", "4");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        // No day is posted, so the report runs to today and its label shows today's date.
        var page = await browser.Post("btnGo", ("ddlState", region));
        Assert.Contains("<label>Data updated till " + DateTime.Today.ToString("dd-MMM-yyyy") + "</label>", page);
        Assert.Contains("<label>Wallbay Market Share</label>", page);
        // The month and year columns both show 300 and 75.00 for A and 100 and 25.00 for B, since
        // this year's only counted purchases are today's.
        Assert.Contains(tag + " Bay Outlet</td>" + Td + tag + " Brand A</td>" + Td + "300.00</td>" + Td + "75.00</td>" + Td + "300.00</td>" + Td + "75.00</td></tr>" +
            "<tr class='TableCell'>" + Td + tag + " Brand B</td>" + Td + "100.00</td>" + Td + "25.00</td>" + Td + "100.00</td>" + Td + "25.00</td></tr>", page);
        Assert.Contains("<label>Wallbay Other Metrics</label>", page);
        // D1's row: one wall bay outlet of size 12.50, and its purchases of 300 + 100 = 400 in
        // both the month and year columns.
        Assert.Contains(Td + tag + " D1</td>" + Td + "1</td>" + Td + "12.50</td>" + Td + "1</td>" + Td + "400.00</td>" + Td + "1</td>" + Td + "400.00</td></tr>", page);
        // o2 has no wall bay, so it appears nowhere though it bought 500 today.
        Assert.DoesNotContain(tag + " Plain Outlet", page);
    }

    // Large group: the outlets of the chosen customer class in the chosen octroi zone: the distributor's two such outlets,
    // one billed 200 in March and 100 in January; an outlet of the class in another zone and one of another class are
    // left out.
    [Fact]
    public async Task LargeGroupMarketInitiativeCountsTheClassesOutletsBilledInTheMonthAndYear()
    {
        string region = NewId(), d1 = NewId(), cls = NewId(), other = NewId(), zone = NewId(), zone2 = NewId(), item = NewId();
        string o1 = NewId(), o2 = NewId(), o3 = NewId(), o4 = NewId();
        var tag = "103L" + d1.Substring(9);
        Region(tag, region, d1);
        // O1 and O2 are of the class in the zone; O3 is in zone2, and O4 is of another class.
        Outlet(o1, tag + " O1", d1, cls, zone);
        Outlet(o2, tag + " O2", d1, cls, zone);
        Outlet(o3, tag + " O3", d1, cls, zone2);
        Outlet(o4, tag + " O4", d1, other, zone);
        Item(item, NewId(), tag + " Brand");
        // Up to 20 Mar 2037, O1 billed 200 in March and 200 + 100 = 300 in the year; the 50 on 21
        // Mar is after the day. O2 billed nothing, and the 300 of O3 and 400 of O4 fall outside
        // the choice.
        Sale(d1, o1, new DateTime(2037, 3, 5), item, 200);
        Sale(d1, o1, new DateTime(2037, 1, 10), item, 100);
        Sale(d1, o1, new DateTime(2037, 3, 21), item, 50);
        Sale(d1, o3, new DateTime(2037, 3, 5), item, 300);
        Sale(d1, o4, new DateTime(2037, 3, 5), item, 400);

        using var browser = await Report("btnLargeGroupMarketInitiative", "6");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        // lstCustomerClass and lstOctroizone post the chosen class and zone.
        var page = await browser.Post("btnGo", ("ddlState", region), ("txtToDate", "20-Mar-2037"), ("lstCustomerClass", cls), ("lstOctroizone", zone));
        // The test expects the date of the last sale up to the chosen day, 5 Mar, rather than the
        // day itself.
        Assert.Contains("<label>Data updated till 05-Mar-2037</label><br/><label>Large Group Market Initiative</label>", page);
        // The row shows D1, the class name Outlet built, and 2 outlets of the class in the zone.
        // It then shows 1 billed 200.00 in the month and 1 billed 300.00 in the year, and it
        // closes the table.
        Assert.Contains("<tr class='TableCell'>" + Td + tag + " D1</td>" + Td + tag.Substring(0, 8) + " Class " + cls.Substring(12) + "</td>" +
            Td + "2</td>" + Td + "1</td>" + Td + "200.00</td>" + Td + "1</td>" + Td + "300.00</td></tr></table>", page);
    }

    // Consolidated: every report of the page for the chosen day, in one answer: an outlet with a wall bay, of the chosen
    // class and zone, buys 200 in March and 100 in February.
    [Fact]
    public async Task ConsolidatedReportShowsEveryReportForTheDay()
    {
        string region = NewId(), d1 = NewId(), cls = NewId(), zone = NewId(), item = NewId(), o1 = NewId();
        var tag = "103C" + d1.Substring(9);
        Region(tag, region, d1);
        Outlet(o1, tag + " O1", d1, cls, zone);
        // A wall bay of size 8 on the outlet brings it into the wall bay reports.
        Run("INSERT INTO PWallBay (AssetId, CustomerId, WallBayDescription, WallBaySize) VALUES (@p0, @p1, 'Bay', 8)", NewId(), o1);
        Item(item, NewId(), tag + " Brand");
        // Sales of 200 on 5 Mar and 100 on 10 Feb 2038; up to 20 Mar, the month holds 200 and the
        // year 300.
        Sale(d1, o1, new DateTime(2038, 3, 5), item, 200);
        Sale(d1, o1, new DateTime(2038, 2, 10), item, 100);

        using var browser = await Report("btnConsolidatedReport", "7");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        var page = await browser.Post("btnGo", ("ddlState", region), ("txtToDate", "20-Mar-2038"), ("lstCustomerClass", cls), ("lstOctroizone", zone));
        // Each of the five reports has its own heading, all dated by the last sale, 5 Mar.
        foreach (var report in new[] { "Market Share Performance", "Volume Performance", "Coverage Performance", "Wallbay Market Share", "Large Group Market Initiative" })
            Assert.Contains("<label>Data updated till 05-Mar-2038</label><br/><label>" + report + "</label>", page);
        // O1 and the brand: 200 in the month at a 100.00 share and 300 in the year at 100.00, as
        // it is the only outlet.
        Assert.Contains(Td + tag + " O1</td>" + Td + tag + " Brand</td>" + Td + "200.00</td>" + Td + "100.00</td>" + Td + "300.00</td>" + Td + "100.00</td></tr>", page);
        // D1's wall bay metrics: one outlet of size 8.00, one outlet billed 200 in the month and
        // one billed 300 in the year.
        Assert.Contains(Td + tag + " D1</td>" + Td + "1</td>" + Td + "8.00</td>" + Td + "1</td>" + Td + "200.00</td>" + Td + "1</td>" + Td + "300.00</td></tr>", page);
    }

    [Fact]
    public async Task ReportWithoutARegionIsRefused()
    {
        using var browser = await MarketShareReport();
        // Go is posted with a day but no region.
        var page = await browser.Post("btnGo", ("txtToDate", "20-Mar-2036"));
        Assert.Contains("Please select Region", page);
        Assert.DoesNotContain("<label>Market Share Performance</label>", page);
    }

    [Fact]
    public async Task LargeGroupReportWithoutACustomerClassIsRefused()
    {
        string region = NewId(), d1 = NewId();
        // A region and a dealer exist, so only the missing customer class can cause the refusal.
        Region("103R" + d1.Substring(9), region, d1);
        using var browser = await Report("btnLargeGroupMarketInitiative", "6");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        // Region and day are posted, but no class or zone.
        var page = await browser.Post("btnGo", ("ddlState", region), ("txtToDate", "20-Mar-2037"));
        Assert.Contains("Please select Customer Class", page);
        Assert.DoesNotContain("<label>Large Group Market Initiative</label>", page);
    }
}
