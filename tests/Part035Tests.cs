using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 035's screens, each opened from the menu (Database/Data/ControlMaster.sql, 1350-1359). Where no built page
// makes the rows a screen reads, the tests write their own to the database stand-in, in years no other test uses.
public class Part035Tests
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

    static async Task<Browser> Screen(string group, string id, string url)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    static string Cells(params string[] values) =>
        string.Join("", Array.ConvertAll(values, v => "<td[^>]*>\\s*(<font[^>]*>)?" + Regex.Escape(v) + "(</font>)?\\s*</td>"));

    [Fact]
    public async Task CustomerOnGoogleMapListsTheCustomersPlaces()
    {
        var id = NewId();
        Run("INSERT INTO CustomerOnGoogleMap (CustomerId, Party, Latitude, Longitude) VALUES (@p0, @p1, 18.5204, 73.8567)", id, "035M" + id + " Shop");
        using var browser = await Screen("35.000", "1350.000", "CustomerOnGoogleMap.aspx");
        Assert.Matches("\"CustomerId\":\"" + id + "\",\"Party\":\"035M" + id + " Shop\",\"Latitude\":18.52040000?,\"Longitude\":73.85670000?", browser.Html);
    }

    // Two of admin's distributors sell in March 2034 (to the 20th) and March 2033; a sale after the date is not counted.
    [Fact]
    public async Task SecondarySalesShowsEachDistributorsMonthAgainstLastYear()
    {
        var tag = "035S" + NewId().Substring(9);
        string d1 = NewId(), d2 = NewId();
        foreach (var (d, name) in new[] { (d1, " A"), (d2, " B") })
        {
            Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", d, tag + name);
            Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", d, NewId(), Admin);
        }
        foreach (var (d, date, qty) in new[] { (d1, "2034-03-01", 30), (d1, "2034-03-20", 30), (d2, "2034-03-10", 40), (d2, "2034-03-21", 100),
                     (d1, "2033-03-05", 10), (d2, "2033-03-20", 30), (d2, "2033-02-28", 50) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@p0, 'P035', @p1, @p2)", d, DateTime.Parse(date), qty);

        using var browser = await Screen("35.000", "1351.000", "SecondarySales.aspx");
        var page = await browser.Post("btnGenerate", ("txtDt", "20-Mar-2034"));
        Assert.Contains("SecondarySales as on 20-3-2034", page);
        Assert.Matches(Cells(" ", "20-3-2034", "20-3-2033", "MTD%", "LYMTD%"), page);
        Assert.Matches(Cells(tag + " A", "60.00", "10.00", "60.00", "25.00"), page);
        Assert.Matches(Cells(tag + " B", "40.00", "30.00", "40.00", "75.00"), page);

        var file = Regex.Match(await browser.Post("btnExcel", ("txtDt", "20-Mar-2034")), "window.open\\('([^']*_Secondary_Sales_[^']*)'").Groups[1].Value;
        Assert.Matches(Cells(tag + " A", "60.00", "10.00", "60.00", "25.00"), Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task SecondarySalesRunsNothingOnAMalformedDate()
    {
        using var browser = await Screen("35.000", "1351.000", "SecondarySales.aspx");
        var page = await browser.Post("btnGenerate", ("txtDt", "31-Feb-2034"));
        Assert.DoesNotContain("SecondarySales as on", page);
        Assert.Contains("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);
    }
}
