using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 017: AssetVendorInfo.aspx (pridaTia), the popup that adds, edits and deletes an asset vendor
// (ASSETVENDORMASTER), from the Masters menu's 'Asset Vendor' tile.
public class Part017Tests
{
    // Logs in and opens the page from the menu: Masters, then the Asset Vendor tile, whose click answers go('…').
    static async Task<Browser> AtAssetVendor()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        var url = Regex.Match(await browser.Post("Btn-1170.000"), @"go\('([^']*)'\)").Groups[1].Value;
        Assert.Equal("AssetVendorInfo.aspx?ID=", url);
        await browser.Open(url);
        return browser;
    }

    // A column (or COUNT(*)) of the vendor rows with an alias, from the database stand-in; null when there is none.
    static string Vendor(string column, string alias)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand("SELECT " + column + " FROM AssetVendorMaster WHERE VendorAlias = @Alias", conn);
        cmd.Parameters.AddWithValue("@Alias", alias);
        return cmd.ExecuteScalar()?.ToString();
    }

    [Fact]
    public async Task AddedVendorIsEditedAndDeleted()
    {
        var alias = "017V" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using var browser = await AtAssetVendor();
        Assert.Contains("id=\"lblTitle\">Add</span>", browser.Html);
        Assert.Contains("self.close()", await browser.Post("btAdd", ("txtName", "Vendor " + alias), ("txtAlias", alias)));
        var id = Vendor("Id", alias);
        Assert.Matches("^[0-9]{15}$", id);
        Assert.Equal("False", Vendor("IsActive", alias));

        // Opened again on its Id, the form shows the row; saved renamed and active.
        await browser.Open("AssetVendorInfo.aspx?ID=" + id);
        Assert.Contains("id=\"lblTitle\">Edit </span>", browser.Html);
        Assert.Contains("value=\"Vendor " + alias + "\"", browser.Html);
        Assert.Contains("self.close()", await browser.Post("btAdd", ("txtName", "Renamed " + alias), ("chkIsActive", "on")));
        Assert.Equal("Renamed " + alias, Vendor("VendorName", alias));
        Assert.Equal("True", Vendor("IsActive", alias));

        await browser.Open("AssetVendorInfo.aspx?ID=" + id);
        Assert.Contains("Succesfuly Delete", await browser.Post("btDelete"));
        Assert.Null(Vendor("Id", alias));
    }

    [Fact]
    public async Task SameNameAndAliasIsRefused()
    {
        var alias = "017D" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using var browser = await AtAssetVendor();
        await browser.Post("btAdd", ("txtName", "Vendor " + alias), ("txtAlias", alias));
        await browser.Open("AssetVendorInfo.aspx?ID=");
        Assert.Contains("Alias Already Exist", await browser.Post("btAdd", ("txtName", "Vendor " + alias), ("txtAlias", alias)));
        Assert.Equal("1", Vendor("COUNT(*)", alias));
    }

    [Fact]
    public async Task AVendorNoLongerThereOpensAnEmptyForm()
    {
        using var browser = await AtAssetVendor();
        await browser.Open("AssetVendorInfo.aspx?ID=017999999999999");
        Assert.Contains("id=\"lblTitle\">Edit </span>", browser.Html);
    }
}
