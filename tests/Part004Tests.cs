using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 004: AddNew.aspx, the popup that adds, shows and deletes a SUBGROUPMASTER row of one group (here BRAND,
// from the Masters menu's 'Add Brand' tile).
public class Part004Tests
{
    // Logs in and opens AddNew from the menu: Masters, then the Add Brand tile, whose click answers go('…').
    static async Task<Browser> AtAddBrand()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        var url = Regex.Match(await browser.Post("Btn-1040.000"), @"go\('([^']*)'\)").Groups[1].Value;
        Assert.Equal("AddNew.aspx?Group=BRAND&ID=", url);
        await browser.Open(url);
        return browser;
    }

    // A column (or COUNT(*)) of the BRAND rows with an alias, from the database stand-in; null when there is none.
    static string Brand(string column, string alias)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand("SELECT " + column + " FROM SubGroupMaster WHERE GroupId = 'BRAND' AND Alias = @Alias", conn);
        cmd.Parameters.AddWithValue("@Alias", alias);
        return cmd.ExecuteScalar()?.ToString();
    }

    [Fact]
    public async Task AddedBrandOpensForEditAndIsDeleted()
    {
        var alias = "004B" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using var browser = await AtAddBrand();
        Assert.Contains("id=\"lblTitle\">Add</span>", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btAdd", ("txtName", "Brand " + alias), ("txtAlias", alias), ("txtErpCode", "")));
        var id = Brand("Id", alias);
        Assert.Matches("^[0-9]{15}$", id);

        // Opened again on its Id, the form shows the row for editing.
        await browser.Open("AddNew.aspx?Group=BRAND&ID=" + id);
        Assert.Contains("id=\"lblTitle\">Edit </span>", browser.Html);
        Assert.Contains("value=\"Brand " + alias + "\"", browser.Html);
        await browser.Post("btDelete");
        Assert.Null(Brand("Id", alias));
    }

    [Fact]
    public async Task AliasInUseIsRefused()
    {
        var alias = "004D" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using var browser = await AtAddBrand();
        await browser.Post("btAdd", ("txtName", "First " + alias), ("txtAlias", alias), ("txtErpCode", ""));
        await browser.Open("AddNew.aspx?Group=BRAND&ID=");
        await browser.Post("btAdd", ("txtName", "Second " + alias), ("txtAlias", alias), ("txtErpCode", ""));
        Assert.Contains("Alias Already Exist", browser.Html);
        Assert.Equal("1", Brand("COUNT(*)", alias));
    }
}
