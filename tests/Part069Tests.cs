using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 069's AssetConfiguration: the popup in which 193's AssetDetails has an asset's
// classifications filled in, opened as it opens it (?AssetTypeId=…&AssetId=…). The asset type's classifications
// (007's Asset Type Classification maps them, without the list values and order that this page reads) and the
// asset's saved values are written here to the database stand-in.
public class Part069Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // An asset type with a number, a drop-down (values split by ':') and a list (values split by '|'), in that order.
    static (string Type, string Number) MakeType()
    {
        string type = NewId(), number = NewId();
        Sql("INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId, LabelName, DataType, Value, Sequence)" +
            " VALUES (@p0, @p1, '069 Capacity', 'int', '', 1), (@p0, @p2, '069 Colour', 'varchar(10)', 'Red:Blue:Green', 2), (@p0, @p3, '069 Doors', 'varchar(20)', 'One|Two', 3)",
            type, number, NewId(), NewId());
        return (type, number);
    }

    static async Task<Browser> LogIn()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        return browser;
    }

    [Fact]
    public async Task AssetConfigurationKeepsTheValuesChosenForTheAssetType()
    {
        var (type, _) = MakeType();
        using var browser = await LogIn();
        var page = await browser.Open("AssetConfiguration.aspx?AssetTypeId=" + type + "&AssetId=");
        Assert.Matches("069 Capacity(?s:.)*name=\"txt0\"(?s:.)*069 Colour(?s:.)*<option value=\"Blue\">Blue</option>(?s:.)*069 Doors(?s:.)*multiple(?s:.)*<option value=\"Two\">Two</option>", page);
        var selects = Regex.Matches(page, "<select[^>]*name=\"([^\"]+)\"");
        page = await browser.Post("ConfirmButton", ("txt0", "250"), (selects[0].Groups[1].Value, "Blue"), (selects[1].Groups[1].Value, "Two"));
        Assert.Contains("window.opener.document.getElementById('ConfirmButton').click();", page);
        Assert.Contains("self.window.close();", page);
        // The values are kept for AssetDetails to save: opened again, the popup shows them.
        page = await browser.Open("AssetConfiguration.aspx?AssetTypeId=" + type + "&AssetId=");
        Assert.Matches("name=\"txt0\"[^>]*value=\"250\"|value=\"250\"[^>]*name=\"txt0\"", page);
        Assert.Contains("<option selected=\"selected\" value=\"Blue\">Blue</option>", page);
        Assert.Contains("<option selected=\"selected\" value=\"Two\">Two</option>", page);
    }

    [Fact]
    public async Task AssetConfigurationRefusesTextForANumber()
    {
        var (_, number) = MakeType();
        string asset = NewId();
        Sql("INSERT INTO AssetDetails (AssetId, ClassificationID, ClassificationValue) VALUES (@p0, @p1, '120')", asset, number);
        using var browser = await LogIn();
        // The asset's saved value is shown for a change.
        var page = await browser.Open("AssetConfiguration.aspx?AssetTypeId=&AssetId=" + asset);
        Assert.Matches("069 Capacity(?s:.)*value=\"120\"", page);
        page = await browser.Post("ConfirmButton", ("txt0", "12 litres"));
        Assert.Contains("Invalid data for 069 Capacity, data type required is int", page);
        Assert.DoesNotContain("self.window.close();", page);
    }
}
