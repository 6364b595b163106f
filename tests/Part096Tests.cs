using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 096: Dealer Franchisewise Value Summary and Wall Bay Report (Reports).
public class Part096Tests
{
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> LogIn()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        return browser;
    }

    [Fact]
    public async Task WallBayReportTotalsAStatesWallBayOutletsSales()
    {
        string area = NewId(), state = NewId(), cust = NewId(), asset = NewId(), outlet = "!096 Outlet " + cust;
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, City, State, StateId) VALUES (@A, '096 Area', '096 City', @S, @SI);" +
            "INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@C, @P, @A);" +
            "INSERT INTO PWallBay (AssetId, CustomerId, WallBayDescription, WallBaySize) VALUES (@W, @C, '096 Bay', 12);" +
            "INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('1', @D, @C, '1', 7.5), ('1', @D, @C, '2', 5)",
            ("@A", area), ("@S", "096 State " + state), ("@SI", state), ("@C", cust), ("@P", outlet), ("@W", asset), ("@D", DateTime.Today));

        using var browser = await LogIn();
        Assert.Contains("go('WallBayReport.aspx')", await browser.Post("Btn-1961.000"));
        Assert.Contains("096 State " + state, await browser.Open("WallBayReport.aspx"));
        var page = await browser.Post("btSearch", ("ddlState", state));
        Assert.Contains(outlet, page);
        Assert.Contains("12.5", page);
    }

    [Fact]
    public async Task DealerFranchiseValueSummaryOpensWithItsDates()
    {
        using var browser = await LogIn();
        Assert.Contains("go('DealerFranchiseValueSummary.aspx')", await browser.Post("Btn-1960.000"));
        var page = await browser.Open("DealerFranchiseValueSummary.aspx");
        Assert.Contains(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToString("dd-MMM-yyyy"), page);
        Assert.Contains("ddlDivision", page);
    }
}
