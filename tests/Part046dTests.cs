using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 046, second half: Item Link Update Through CSV (NewPartyUpdateTargetId, Imports, 9465).
public class Part046dTests
{
    static object Scalar(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> OpenScreen(string group, string tile, string page)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{page}')", await browser.Post("Btn-" + tile));
        await browser.Open(page);
        return browser;
    }

    [Fact]
    public async Task ItemLinkCsvRepointsTheLinkAndItsSales()
    {
        string dist = NewId(), oldItem = NewId(), newItem = NewId(), code = "P46D" + dist[^6..];
        Scalar("INSERT INTO PItem (ItemId, Item) VALUES (@p0, 'P046d Old'); INSERT INTO PItem (ItemId, Item) VALUES (@p1, 'P046d New');" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, OpeningStock, InsertDate) VALUES (@p2, @p3, 'Soap', @p0, 0, '2020-01-01');" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, SaleQuantity) VALUES (@p2, 'V1', '2021-05-01', @p0, @p3, 5)", oldItem, newItem, dist, code);
        using var browser = await OpenScreen("30.000", "9465.000", "NewPartyUpdateTargetId.aspx");
        Assert.Contains("Please select File for Upload", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
        var csv = $"DistributorId,Code,TargetId,QuantityInCase,UnitFromVolume,DealerEndConversion\n{dist},{code},{newItem},True,False,2\n{dist},{code}X,{NewId()},False,False,\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "p046d.csv", Encoding.ASCII.GetBytes(csv)));
        Assert.Contains("Below entries Has incorrect Data.", page);
        Assert.Contains("TargetId not exists in Selsalix Master", page);
        Assert.Equal(newItem, Scalar("SELECT TargetId FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code));
        Assert.Equal(true, Scalar("SELECT QuantityInCase FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code));
        Assert.Equal(newItem, Scalar("SELECT ItemId FROM Sales WHERE DistributorId = @p0", dist));
    }
}
