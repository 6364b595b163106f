using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 008: Scheme Slab (Transactions menu), a scheme's quantity slab, opened for the scheme in its address
// (?schemeId=…&disType=…&id=, id empty for a new slab). No page in the build makes schemes, units or items,
// so the tests write theirs to the database stand-in.
public class Part008Tests
{
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    // A scheme lifted in the shipped unit with one slab at 10 units; returns the scheme's id.
    static int MakeScheme(string tag)
    {
        var scheme = 8000000 + new Random().Next(1000000);
        using var conn = Db();
        var uom = 1;  // the shipped unit 'Units': a unit of its own would change the item import's template (Part059Tests)
        Run(conn, "INSERT INTO SchemeMaster (Id, LiftingUOM, FreeQuantityUOM) VALUES (@Id, @Uom, @Uom)", ("@Id", scheme), ("@Uom", uom));
        Run(conn, "INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemId, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@Id, 1, 10, '0', 0, 'P', 2)", ("@Id", scheme));
        return scheme;
    }

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeSlab.aspx')", await browser.Post("Btn-1080.000"));
        Assert.Contains("name=\"txtLiftQty\"", await browser.Open("SchemeSlab.aspx"));
        return browser;
    }

    [Fact]
    public async Task SaveAddsTheNextSlabWithTheFreeItem()
    {
        var tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        var scheme = MakeScheme(tag);
        var item = tag.PadLeft(15, '0');  // as the program's ids
        using (var conn = Db())
            Run(conn, "INSERT INTO PItem (ItemId, Item) VALUES (@Id, @Name)", ("@Id", item), ("@Name", "008 Item " + tag));
        using var browser = await FromTheMenu();
        var page = await browser.Open($"SchemeSlab.aspx?schemeId={scheme}&disType=P&id=");
        Assert.Contains("Lifting Quantity(Units) :", page);
        Assert.Contains($"<option value=\"{item}\">008 Item {tag}</option>", page);
        Assert.Contains("<span id=\"lblNewslabid\">2</span>", page);

        page = await browser.Post("btnAdd", ("txtLiftQty", "25"), ("txtDiscount", "3.5"), ("cmbFreeItem", item), ("txtFreeQty", "1"), ("txtSlabName", "008 Gold"), ("ddlCashDisType", "2"));
        Assert.Contains("self.window.close()", page);
        using (var conn = Db())
        {
            Assert.Equal(item, Run(conn, "SELECT FreeItemId FROM SchemeSlabs WHERE SchemeId = @Id AND Slab = 2 AND LiftingQuantity = 25 AND DiscountRate = 3.5 AND SlabName = '008 Gold'", ("@Id", scheme)));
        }
    }

    [Fact]
    public async Task SavingASlabWritesItsAuditRowAtTheTimeOfTheSave()
    {
        var scheme = MakeScheme(Random.Shared.Next(1000000, int.MaxValue).ToString());
        using var browser = await FromTheMenu();
        await browser.Open($"SchemeSlab.aspx?schemeId={scheme}&disType=P&id=");
        Assert.Contains("self.window.close()", await browser.Post("btnAdd", ("txtLiftQty", "30"), ("txtDiscount", "2")));
        using var conn = Db();
        var table = (string)Run(conn, "SELECT 'SelsalixAuditLog_' + CONVERT(varchar(6), GETDATE(), 112)");
        // The new slab's values, logged under scheme:slab with the time they were saved.
        var when = Run(conn, "SELECT ChangeDateTime FROM " + table + " WHERE MasterId = @Id AND OperationType = 'Insert' AND AfterValue LIKE '%LiftingQuantity:30%'", ("@Id", scheme + ":2"));
        Assert.IsType<DateTime>(when);
    }

    [Fact]
    public async Task FreeQuantityWithoutAFreeItemIsRefused()
    {
        var scheme = MakeScheme(Random.Shared.Next(1000000, int.MaxValue).ToString());
        using var browser = await FromTheMenu();
        await browser.Open($"SchemeSlab.aspx?schemeId={scheme}&disType=P&id=");
        var page = await browser.Post("btnAdd", ("txtLiftQty", "40"), ("txtDiscount", "1"), ("txtFreeQty", "2"));
        Assert.Contains("Please select Free Item", page);
        page = await browser.Post("btnAdd", ("txtLiftQty", "40"), ("txtDiscount", "1"), ("txtFreeQty", "two"));
        Assert.Contains("Please enter valid numeric values", page);
        using var conn = Db();
        Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM SchemeSlabs WHERE SchemeId = @Id", ("@Id", scheme))));
    }
}
