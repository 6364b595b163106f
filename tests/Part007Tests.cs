using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 007: Asset Type Classification (Masters) …
// No page in the build makes asset types, distributors or customers, so the tests write their own to the database stand-in.
public class Part007Tests
{
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

    // A numeric id, as the page compares them as numbers: 15 digits, within int.
    static string NumericId() => (700000000 + new Random().Next(99999999)).ToString().PadLeft(15, '0');

    static async Task<Browser> OpenFromMenu(string group, string tile, string url)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task AssetTypeClassificationSavesTheChosenPairWithTheClassificationsName()
    {
        string tag = Tag(), type = NumericId(), mapped = NumericId(), free = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETTYPE', @p1, @p1)", type, "007 Cooler " + tag);
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETCLASSIFICATION', @p1, @p1)", mapped, "007 Capacity " + tag);
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETCLASSIFICATION', @p1, @p1)", free, "007 Make " + tag);
            Run(conn, "INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId, LabelName, DataType) VALUES (@p0, @p1, 'Capacity', 'varchar(1000)')", type, mapped);
        }
        using var browser = await OpenFromMenu("10.000", "1070.000", "AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
        Assert.Contains($"<option value=\"{type}\">007 Cooler {tag}</option>", browser.Html);

        // Choosing the type lists the classifications not yet mapped to it.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAssetType"), ("ddlAssetType", type));
        Assert.Contains($"007 Make {tag}</option>", page);
        Assert.DoesNotContain($"007 Capacity {tag}", page);

        page = await browser.Post("btnAddNew", ("ddlAssetType", type), ("ddlClassification", free));
        Assert.Contains($"<td>{free}</td><td>007 Make {tag}</td>", page);
        Assert.Contains("window.close()", await browser.Post("btAdd"));
        using (var conn = Db())
            Assert.Equal("007 Make " + tag, Run(conn, "SELECT LabelName FROM AssetTypeClassificationMapping WHERE AssetTypeId = @p0 AND AssetClassificationId = @p1", type, free));
    }

    [Fact]
    public async Task AssetTypeClassificationWantsAClassification()
    {
        using var browser = await OpenFromMenu("10.000", "1070.000", "AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
        var type = Regex.Match(browser.Html, "<option value=\"(\\d+)\">").Groups[1].Value;
        var page = await browser.Post("btnAddNew", ("ddlAssetType", type), ("ddlClassification", "Select Asset Type"));
        Assert.Contains("Asset Classification not selected!!", page);
    }
}
