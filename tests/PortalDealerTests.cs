/*
 * Checks the portal's dealer reports end to end. Each test writes a franchise, a region, dealers
 * and sales straight into SalesDB through Sql, logs in as admin with LoggedIn, opens a report page
 * and posts its form. It then matches the returned HTML, JSON or workbook against values traced
 * from the rows it wrote. MakeDealers gives every report the same shape of data: a validated
 * dealer with one invoice and an unvalidated dealer with none. That fixed shape is what lets each
 * expected cell be worked out in advance. Tests share only the database, and each fixture takes
 * fresh ids from NewId; nothing here deletes rows afterwards.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// The portal's dealer reports (Dealer Info, the heat maps, DSR vs dealer purchases) and their filters (franchise → region → dealer).
// No page makes dealers or their allocations, so each test writes its own to the database stand-in.
public class PortalDealerTests
{
    /// <summary>
    /// UserId stored on each dealer's DistributorDivisionSalesman row, tying both dealers to the
    /// Admin user.
    /// </summary>
    const string Admin = "000000000000001";

    // Ids as the program makes them (15 digits, a number that fits an int: pages compute max(Id) + 1).
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string text, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(text, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // A franchise (division) with a region and two dealers allocated to admin in it: the first validated for it,
    // with one invoice on 5 March 2024; the second neither. Returns the franchise's, region's and dealers' ids.
    static (string Franchise, string Region, string Validated, string Other) MakeDealers(string name)
    {
        // Five fresh ids: the franchise, the region, the area that links the dealers to the
        // region, and the two dealers.
        string f = NewId(), r = NewId(), area = NewId(), d1 = NewId(), d2 = NewId();
        // The franchise is a SubGroupMaster row in the DIVISION group. Its name, name + Paints, is
        // the franchise cell the Dealer Info test expects.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'DIVISION', @p1)", f, name + " Paints");
        // One row carries both the area and its region. The region's id and its name, name +
        // North, come from here and feed the region filter and the region cells of every report.
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, name + " Area", r, name + " North");
        foreach (var (d, dealer) in new[] { (d1, name + " Alpha"), (d2, name + " Beta") })
        {
            // The ERP code is E plus the first four characters of the id. NewId pads a number of
            // at most ten digits to fifteen, so those four characters are always zeros and the
            // code is always E0000, which the Excel test relies on.
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", d, dealer, "E" + d.Substring(0, 4), area);
            // Both dealers go to the same franchise and to the Admin user.
            Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", d, f, Admin);
        }
        // Only the first dealer is validated. With validatedDealers ticked, the heat map must
        // therefore drop the second. Dealer Info shows ValidatedFromDate as day, short month and
        // year.
        Sql("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated, ValidatedFromDate) VALUES (@p0, @p1, 1, '20240101')", d1, f);
        // The single invoice: quantity 5, no item, on day 5 of the month the heat map tests pick.
        // LastEditDate is now, so the days since the last upload come out as 0.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity, LastEditDate) VALUES (@p0, @p1, '20240305', 5, GETDATE())", d1, NewId());
        return (f, r, d1, d2);
    }

    /// <summary>
    /// Posts the login form. The returned browser is already logged in for the test's later
    /// requests, and the caller disposes it.
    /// </summary>
    static async Task<Browser> LoggedIn()
    {
        var browser = new Browser();
        await browser.Open("/portal/");
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        return browser;
    }

    [Fact]
    public async Task DealerInfoListsTheDealersOfTheFranchisePicked()
    {
        var name = "Dlr" + NewId().Substring(0, 6);
        var (franchise, _, _, _) = MakeDealers(name);
        using var browser = await LoggedIn();
        // The menu must link to the Dealer report before the report page itself is opened.
        var menu = await browser.Open("/portal/Menu/Menus");
        Assert.Contains("Dealer/Index?type=Dealer", menu);
        await browser.Open("/portal/Dealer/Index?type=Dealer");
        // The franchise filter offers the new franchise as an option value.
        Assert.Contains($"value=\"{franchise}\"", browser.Html);
        // With region and dealer posted as 0, the test expects both dealers of the franchise to be
        // listed.
        await browser.Post("cmd", ("franchise", franchise), ("region", "0"), ("dealer", "0"));
        Assert.Contains($"<td>{name} Alpha</td>", browser.Html);
        Assert.Contains($"<td>{name} Beta</td>", browser.Html);
        // Alpha's row shows the franchise name, Yes for validated, the validated-from date, 1
        // invoice and the date of the last invoice. Newlines are turned into spaces because .*
        // does not cross lines.
        Assert.Matches($"<td>{name} Alpha</td>.*<td>{name} Paints</td>\\s*<td>Yes</td>\\s*<td>01 Jan 2024</td>\\s*<td>1</td>\\s*<td>05 Mar 2024</td>", browser.Html.Replace("\n", " "));
    }

    [Fact]
    public async Task FiltersListTheRegionsAndDealersOfTheFranchise()
    {
        var name = "Flt" + NewId().Substring(0, 6);
        var (franchise, region, validated, other) = MakeDealers(name);
        using var browser = await LoggedIn();
        await browser.Open("/portal/Dealer/Index?type=Dealer");
        // GetRegion answers with JSON. In the interpolated string, {{ and }} stand for literal
        // braces, so the expected text is a one-element array holding the region, unchecked.
        Assert.Contains($"[{{\"Id\":\"{region}\",\"Name\":\"{name} North\",\"Checked\":false}}]", await browser.Open($"/portal/Checkbox/GetRegion?Ids={franchise}"));
        // Dealers are requested by franchise ids and region ids together.
        var dealers = await browser.Open($"/portal/Checkbox/GetDealer?fids={franchise}&rids={region}");
        Assert.Contains(validated, dealers);
        Assert.Contains(other, dealers); // the Dealer menu lists the dealers not validated too
    }

    [Fact]
    public async Task HeatMapFlagsTheDaysWithSalesOfTheValidatedDealers()
    {
        var name = "Heat" + NewId().Substring(0, 6);
        var (franchise, _, _, _) = MakeDealers(name);
        using var browser = await LoggedIn();
        await browser.Open("/portal/HeatMap/Index?type=HeatMap");
        // Month mode (radioGroup 1) for the invoice's month and year, with validatedDealers ticked
        // so that only the first dealer qualifies.
        await browser.Post("cmd", ("franchise", franchise), ("radioGroup", "1"), ("fullMonth", "March"), ("year", "2024"), ("validatedDealers", "on"));
        var html = browser.Html.Replace("\n", " ");
        // 31 is the last day column of the month, which shows that there is one column per day.
        Assert.Contains("<th>Mar 2024_31</th>", html);
        // a day's flag, then the days from the last invoice to the month's end and from the last upload to today
        Assert.Matches($"<td>[^<]*</td>\\s*<td>{name} Alpha</td>\\s*<td>{name} North</td>(\\s*<td>0</td>){{4}}\\s*<td>1</td>(\\s*<td>0</td>){{26}}\\s*<td>26</td>\\s*<td>0</td>\\s*</tr>", html);
        // Beta is not validated, so it must not appear.
        Assert.DoesNotContain($"{name} Beta", html);
    }

    [Fact]
    public async Task HeatMapWithoutDayOrMonthIsRefused()
    {
        using var browser = await LoggedIn();
        await browser.Open("/portal/HeatMap/Index?type=HeatMap");
        // The page answers with its message instead of a report.
        await browser.Post("cmd", ("radioGroup", "")); // neither day nor month picked
        Assert.Contains("Please select radio button", browser.Html);
    }

    [Fact]
    public async Task DealerHeatMapShowsTheTwelveMonthsUpToTheMonthPicked()
    {
        var name = "DHeat" + NewId().Substring(0, 6);
        var (franchise, _, _, _) = MakeDealers(name);
        using var browser = await LoggedIn();
        await browser.Open("/portal/DealerHeatMap/DealerHeatMap?type=DealerHeatMap");
        // Range mode (radioGroup 2) over twelve months ending with the invoice's month.
        await browser.Post("cmd", ("franchise", franchise), ("radioGroup", "2"), ("fromDate", "01-Apr-2023"), ("toDate", "31-Mar-2024"));
        var html = browser.Html.Replace("\n", " ");
        Assert.Contains("<th>Month_Apr 2023</th>", html);
        // Twelve month cells: eleven 0s, then 1 for the invoice's month. They are followed by the
        // same 26 and 0 as in the day heat map.
        Assert.Matches($"<td>[^<]*</td>\\s*<td>{name} Alpha</td>\\s*<td>{name} North</td>(\\s*<td>0</td>){{11}}\\s*<td>1</td>\\s*<td>26</td>\\s*<td>0</td>\\s*</tr>", html);
    }

    [Fact]
    public async Task DealerHeatMapExportsItsRowsToExcel()
    {
        // The dealer name takes the last six digits of a fresh id.
        var name = "DHx" + NewId().Substring(9);
        var (franchise, _, _, _) = MakeDealers(name);
        using var browser = await LoggedIn();
        await browser.Open("/portal/DealerHeatMap/DealerHeatMap?type=DealerHeatMap");
        await browser.Post("cmd", ("franchise", franchise), ("radioGroup", "2"), ("fromDate", "01-Apr-2023"), ("toDate", "31-Mar-2024"));
        // The excel command answers with the name of the file it wrote, which Download then
        // serves.
        var file = await browser.Open("/portal/DealerHeatMap/DealerHeatMap?cmd=excel");
        // Cells is used as pairs of cell reference and cell text, read from sheet1.xml of the
        // downloaded workbook.
        var cells = Part100aTests.Cells(await browser.Download("/portal/DealerHeatMap/Download?file=" + Uri.EscapeDataString(file)), "sheet1.xml");
        // the dealer's row: its months only coloured, then the days from the last invoice and from the last upload
        var rows = cells.GroupBy(c => Regex.Match(c.Key, @"\d+").Value).Select(row => string.Join("|", row.Select(c => c.Value).Where(v => v != "")));
        // E0000 is the ERP code MakeDealers always gives. It is followed by the name, the region,
        // 26 days since the invoice and 0 days since the upload.
        Assert.Contains($"E0000|{name} Alpha|{name} North|26|0", rows);
    }

    [Fact]
    public async Task DSRVsDealerSetsTheDealersSalesAgainstItsPurchases()
    {
        var name = "Dsr" + NewId().Substring(0, 6);
        var (franchise, _, dealer, _) = MakeDealers(name);
        var item = NewId();
        // A product of the franchise whose Major is name + Tins, the category the row expects.
        Sql("INSERT INTO PItem (ItemId, Item, DivisionId, Major, IsActive) VALUES (@p0, @p0, @p1, @p2, 1)", item, franchise, name + " Tins");
        // A purchase of 20 and a sale of 8 of that item, both inside the posted range.
        Sql("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, @p1, '20240304', @p2, 20)", dealer, NewId(), item);
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, @p1, '20240310', @p2, 8)", dealer, NewId(), item);
        using var browser = await LoggedIn();
        await browser.Open("/portal/DSRVsDealer/Index?type=DSRVsDealer");
        // This form names its date fields fromDate and ToDate.
        await browser.Post("cmd", ("franchise", franchise), ("fromDate", "01-Mar-2024"), ("ToDate", "31-Mar-2024"));
        // DSR 8 against 20 purchased (the dealer's sale without a product falls in no category)
        Assert.Matches($"<td>{name} Alpha</td>\\s*<td>[^<]*</td>\\s*<td>{name} North</td>\\s*<td>{name} Tins</td>\\s*<td>8(\\.0+)?</td>\\s*<td>20(\\.0+)?</td>\\s*<td>-12(\\.0+)?</td>", browser.Html);
    }

    [Fact]
    public async Task FixedHeadersOpens()
    {
        using var browser = await LoggedIn();
        Assert.Contains("<h2>Fixed headers</h2>", await browser.Open("/portal/FixedHeaders/Index"));
    }
}
