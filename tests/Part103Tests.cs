using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 103: Market Performance Reports (MarketPerformanceReports.aspx, Reports, 2030). Its Market Share Performance
// report: a region's distributors' sales of a brand in the month and the year up to the chosen day, and their shares.
// The sales are written to the database stand-in in a year no other test uses.
public class Part103Tests
{
    const string Admin = "000000000000001";

    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> MarketShareReport()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('MarketPerformanceReports.aspx')", await browser.Post("Btn-2030.000"));
        Assert.Contains("Select Region", await browser.Open("MarketPerformanceReports.aspx"));
        Assert.Contains("name=\"hdnMarketShareReportId\" value=\"1\"", await browser.Post("btnMarketSharePerformance"));
        return browser;
    }

    // Two dealers of the region sell the brand in March (300 and 100) and one in January (200); sales after the day,
    // in the year before and of a dealer of another region are left out.
    [Fact]
    public async Task MarketShareShowsEachDealersMonthAndYearShareOfTheBrand()
    {
        string top = NewId(), area = NewId(), region = NewId(), other = NewId(), d1 = NewId(), d2 = NewId(), d3 = NewId(), item = NewId(), brand = NewId();
        var tag = "103M" + d1.Substring(9);
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " Region");
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        foreach (var (d, name, r) in new[] { (d1, " D1", region), (d2, " D2", region), (d3, " D3", other) })
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", d, tag + name, area, r);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        foreach (var (d, date, qty) in new[] { (d1, "2036-03-05", 300), (d2, "2036-03-20", 100), (d1, "2036-01-10", 200), (d1, "2036-03-21", 50), (d2, "2035-12-10", 70), (d3, "2036-03-05", 900) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'P103', @p1, @p2, @p3, 1)", d, DateTime.Parse(date), item, qty);

        using var browser = await MarketShareReport();
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        Assert.Contains("<option value=\"" + d2 + "\">" + tag + " D2</option>", page);
        Assert.DoesNotContain(tag + " D3", page);
        page = await browser.Post("btnGo", ("ddlState", region), ("txtToDate", "20-Mar-2036"));
        Assert.Contains("<label>Data updated till 20-Mar-2036</label>", page);
        Assert.Contains("<label>Market Share Performance</label>", page);
        const string Td = "<td style='padding:5px' align=left>";
        Assert.Contains("<tr class='TableCell'>" + Td + tag + " D1</td><td style='padding:5px' align=left rowspan= \"2\" >" + tag + " Brand</td>" +
            Td + "300.00</td>" + Td + "75.00</td>" + Td + "500.00</td>" + Td + "83.33</td></tr>", page);
        Assert.Contains("<tr class='TableCell'>" + Td + tag + " D2</td>" + Td + "100.00</td>" + Td + "25.00</td>" + Td + "100.00</td>" + Td + "16.67</td></tr>", page);
        Assert.DoesNotContain(tag + " D3", page);
    }

    [Fact]
    public async Task ReportWithoutARegionIsRefused()
    {
        using var browser = await MarketShareReport();
        var page = await browser.Post("btnGo", ("txtToDate", "20-Mar-2036"));
        Assert.Contains("Please select Region", page);
        Assert.DoesNotContain("<label>Market Share Performance</label>", page);
    }
}
