using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 067's Price List Master (the page built is 111_pridaTia's pridaTia.PriceListMaster, the fuller copy), opened from the menu (Database/Data/ControlMaster.sql, 1670). The price list it
// finds is made through 013's Price List page (PriceListDetails.aspx); no page in the build makes items, so the
// test writes its item to the database stand-in.
public class Part067Tests
{
    [Fact]
    public async Task PriceListMasterFindsThePriceListsByNameAndExportsThem()
    {
        var item = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var name = "067 List " + item;
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using (var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false"))
        {
            conn.Open();
            var cmd = new SqlCommand("INSERT INTO PItem (ItemId, Item, ItemAlias, IsActive) VALUES (@Id, @Name, 'P067', 1)", conn);
            cmd.Parameters.AddWithValue("@Id", item);
            cmd.Parameters.AddWithValue("@Name", "067 Item " + item);
            cmd.ExecuteNonQuery();
        }
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("PriceListDetails.aspx?ID=");
        await browser.Post("btSaveDetails", ("txtDescription", name), ("ddlApplicability", "3"), ("hdfItemid", item),
            ("txtItemCode", "067 Item " + item + "(P067)"), ("txtRatePerUnit", "2"), ("txt_MRP", "3"));
        Assert.Contains("self.window.close()", await browser.Post("btnSave", ("txtDescription", name), ("ddlApplicability", "3")));

        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('PriceListMaster.aspx')", await browser.Post("Btn-1670.000"));
        Assert.Contains("name=\"txtName\"", await browser.Open("PriceListMaster.aspx"));
        // A part of the name finds the list, with its id.
        var page = await browser.Post("btSearch", ("txtName", item));
        Assert.Matches("<td>[0-9]+</td>\\s*<td>" + name + "</td>", page);
        Assert.DoesNotContain(name, await browser.Post("btSearch", ("txtName", item + "x")));
        // The export writes the lists last found.
        page = await browser.Post("btSearch", ("txtName", item));
        Assert.Contains(name, Encoding.UTF8.GetString(await browser.PostForFile("Export")));
    }
}
