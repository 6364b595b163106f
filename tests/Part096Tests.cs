/*
 * Writes areas, outlets, wall bays, items and sales straight into SalesDB, then opens the Wall Bay
 * Report and the Dealer Franchisewise Value Summary from the menu. The tests check the reports'
 * tables, their exported files and their empty searches. Each test makes its own 15-character ids,
 * so its rows can be picked out among those of other runs.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 096: Dealer Franchisewise Value Summary and Wall Bay Report (Reports).
public class Part096Tests
{
    /// <summary>
    /// Opens a new connection for each call, on the local server at the port in SQL_PORT or else
    /// 1433, and runs the statement with its named parameters. Several statements may be joined in
    /// one string.
    /// </summary>
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// A random number of 7 to 10 digits, padded with zeros to 15 characters, the form the tables'
    /// ids take here.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> LogIn()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        return browser;
    }

    [Fact]
    public async Task WallBayReportTotalsAStatesWallBayOutletsSales()
    {
        string area = NewId(), state = NewId(), cust = NewId(), asset = NewId(), outlet = "!096 Outlet " + cust;
        // One state with one area in it, and one outlet in that area with a wall bay of size 12.
        // The outlet has two sales today, 7.5 and 5, which the report totals as 12.500.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, City, State, StateId) VALUES (@A, '096 Area', '096 City', @S, @SI);" +
            "INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@C, @P, @A);" +
            "INSERT INTO PWallBay (AssetId, CustomerId, WallBayDescription, WallBaySize) VALUES (@W, @C, '096 Bay', 12);" +
            "INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('1', @D, @C, '1', 7.5), ('1', @D, @C, '2', 5)",
            ("@A", area), ("@S", "096 State " + state), ("@SI", state), ("@C", cust), ("@P", outlet), ("@W", asset), ("@D", DateTime.Today));

        using var browser = await LogIn();
        Assert.Contains("go('WallBayReport.aspx')", await browser.Post("Btn-1961.000"));
        Assert.Contains("096 State " + state, await browser.Open("WallBayReport.aspx"));
        // The state list is posted with the StateId.
        var page = await browser.Post("btSearch", ("ddlState", state));
        Assert.Contains(outlet, page);
        // The sales heading spans four cells and is followed by a Total column spanning the
        // header's two rows.
        Assert.Contains("colspan = 4> Sales</td>  <td rowspan = 2>Total</td>", page);
        Assert.Contains(">12.500</td></tr></table>", page);

        // As in the other reports, the Excel image button is posted by its coordinates and the
        // file path is read from the window.open script.
        var file = Regex.Match(await browser.Post("__EVENTARGUMENT", ("btExcel.x", "1"), ("btExcel.y", "1")), "window.open\\('([^']*_WallBayReport_[^']*)'").Groups[1].Value;
        Assert.Contains(outlet, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task WallBayReportListsEveryOutletOfACity()
    {
        string area = NewId(), state = NewId(), outlet = "!096 City Outlet " + state;
        // Here the StateId is the area id itself, so the state list below is posted with the area
        // id.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, City, State, StateId) VALUES (@A, '096 Area', '096 City', @S, @A)", ("@A", area), ("@S", "096 State " + state));
        // Three outlets in the one area, each with its own wall bay (AssetId equal to CustomerId)
        // and no sales. The last, numbered 2, must still be listed.
        for (int i = 0; i < 3; i++)
            Run("INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@C, @P, @A); INSERT INTO PWallBay (AssetId, CustomerId, WallBayDescription, WallBaySize) VALUES (@C, @C, '096 Bay', 12)",
                ("@C", NewId()), ("@P", outlet + " " + i), ("@A", area));

        using var browser = await LogIn();
        await browser.Post("Btn-1961.000");
        await browser.Open("WallBayReport.aspx");
        Assert.Contains(outlet + " 2</td>", await browser.Post("btSearch", ("ddlState", area)));
    }

    [Fact]
    public async Task DealerFranchiseValueSummaryShowsADealersValueAndLastInvoiceInEachFranchise()
    {
        string dealer = NewId(), area = NewId(), itemA = NewId(), itemB = NewId(), divA = NewId(), divB = NewId();
        DateTime today = DateTime.Today, first = new DateTime(today.Year, today.Month, 1);
        // Dealer sales: item A, 10 at 12.5 today (125) and 5 at 10 on the 1st (50); item B, 4 at
        // 25 on the 1st (100). Franchise A totals 175.00 and franchise B 100.00, and A's last
        // invoice is today.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Ar, '096 Area', @Ar);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@D, @DN, @D, @Ar, 1);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@IA, '096 Item A', @VA, @VAN), (@IB, '096 Item B', @VB, @VBN);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES " +
            "(@D, '096-1', @T, '1', @IA, 10, 12.5), (@D, '096-2', @F, '1', @IA, 5, 10), (@D, '096-3', @F, '1', @IB, 4, 25)",
            ("@Ar", area), ("@D", dealer), ("@DN", "096 Dealer " + dealer), ("@IA", itemA), ("@IB", itemB), ("@VA", divA), ("@VB", divB),
            ("@VAN", "096 Franchise A " + divA), ("@VBN", "096 Franchise B " + divB), ("@T", today), ("@F", first));

        using var browser = await LogIn();
        Assert.Contains("go('DealerFranchiseValueSummary.aspx')", await browser.Post("Btn-1960.000"));
        var page = await browser.Open("DealerFranchiseValueSummary.aspx");
        // Before any search, the from date shows the first of the current month.
        Assert.Contains(first.ToString("dd-MMM-yyyy"), page);
        Assert.Contains("096 Franchise A " + divA, page);
        Assert.Contains("096 Dealer " + dealer, page);
        page = await browser.Post("btnGo", ("ddlDistributor", dealer));
        // Franchise A's heading, spanning two columns, appears once although the franchise has two
        // sales.
        Assert.Single(Regex.Matches(page, "colspan=2[^>]*>096 Franchise A " + divA + "<"));
        Assert.Contains(">175.00<", page);
        Assert.Contains(">" + today.ToString("dd-MMM-yyyy") + "<", page);
        Assert.Contains(">100.00<", page);
        var file = Regex.Match(await browser.Post("btnExcel", ("ddlDistributor", dealer)), "window.open\\('(DealerFranchiseValueSummary[^']*)'").Groups[1].Value;
        Assert.Contains("096 Franchise A " + divA, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        // No sale falls in January 2001, so this search finds none.
        Assert.Contains("Record not found", await browser.Post("btnGo", ("ddlDistributor", dealer), ("txtFromDate", "01-Jan-2001"), ("txtToDate", "31-Jan-2001")));
    }

    // A dealer's sale of this month is found; a search of January 2001 finds none and shows none of it.
    [Fact]
    public async Task DealerFranchiseValueSummaryShowsNoOldRowsWhenANewSearchFindsNone()
    {
        string dealer = NewId(), area = NewId(), item = NewId(), div = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Ar, '096 Area', @Ar);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@D, @DN, @D, @Ar, 1);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@I, '096 Item', @V, @VN);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@D, '096-9', @T, '1', @I, 3, 11)",
            ("@Ar", area), ("@D", dealer), ("@DN", "096 Dealer " + dealer), ("@I", item), ("@V", div), ("@VN", "096 Franchise " + div), ("@T", DateTime.Today));

        using var browser = await LogIn();
        await browser.Post("Btn-1960.000");
        await browser.Open("DealerFranchiseValueSummary.aspx");
        // Today's sale of 3 at 11 gives 33.00.
        Assert.Contains(">33.00<", await browser.Post("btnGo", ("ddlDistributor", dealer)));
        var page = await browser.Post("btnGo", ("ddlDistributor", dealer), ("txtFromDate", "01-Jan-2001"), ("txtToDate", "31-Jan-2001"));
        Assert.Contains("Record not found", page);
        // The January 2001 page must not keep the 33.00 row of the previous search.
        Assert.DoesNotContain(">33.00<", page);
    }
}
