using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 010: its screens, each opened from its menu tile. Where no page in the build makes the rows a screen
// reads, the test writes them to the database stand-in.
public class Part010Tests
{
    const string Admin = "000000000000001";

    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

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

    // Logs in, opens the group's tile on the menu and the screen's tile, and opens the page that it leads to.
    static async Task<Browser> OpenFromMenu(string group, string screen, string page)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + page + "')", await browser.Post("Btn-" + screen));
        await browser.Open(page);
        return browser;
    }

    [Fact]
    public async Task ItemClassAddsTheClassAndClosesItsWindow()
    {
        string tag = Tag();
        using var browser = await OpenFromMenu("10.000", "1100.000", "AddNewItemClass.aspx?Group=ITEMCLASS&ID=");
        var result = await browser.Post("btnAdd", ("txtName", "010 Class " + tag), ("txtAlias", "010 " + tag), ("txtErpCode", "E" + tag));
        Assert.Contains("window.close()", result);
        using var conn = Db();
        Assert.Equal("010 " + tag, Run(conn, "SELECT Alias FROM SubGroupMaster WHERE GroupId = 'ITEMCLASS' AND Name = @p0 AND ERPCode = @p1", "010 Class " + tag, "E" + tag));
    }

    [Fact]
    public async Task ItemClassWithoutAnAliasAddsNothing()
    {
        string tag = Tag();
        using var browser = await OpenFromMenu("10.000", "1100.000", "AddNewItemClass.aspx?Group=ITEMCLASS&ID=");
        var result = await browser.Post("btnAdd", ("txtName", "010 Class " + tag), ("txtAlias", ""));
        Assert.DoesNotContain("window.close()", result);
        using var conn = Db();
        Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM SubGroupMaster WHERE Name = @p0", "010 Class " + tag)));
    }
}
