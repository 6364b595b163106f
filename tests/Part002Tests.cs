/*
 * Tests the screen that links a distributor's division to a salesman, reached through menu group
 * 20 and its 1020 tile. MakeData writes an area, salesman, distributor and item under one random
 * id, so each test works on rows of its own; OpenPage then logs in, follows the tile's go('…')
 * answer and opens the page. One test posts a full Add and reads the saved row back; the other two
 * leave out the distributor or the division and expect the prompt with no save.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 002: AddDistDivisionSalesman, reached from the menu (Linking, then its tile). No page in the build
// makes distributors, items, areas or salesmen, so the test writes its own to the database stand-in.
public class Part002Tests
{
    /// <summary>
    /// User id the written rows hang under: parent of the salesman in OrganizationTree and owner of
    /// the area in UserAreaMapping.
    /// </summary>
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static void Run(SqlConnection conn, string sql, params (string, object)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    // An area of the admin's with a distributor in it, a salesman under the admin, and an item of a division.
    static (string Distributor, string Salesman, string Division) MakeData()
    {
        // Ids as the program makes them (15 digits, a number that fits an int: pages compute max(Id) + 1).
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        using var conn = Db();
        // The area's parent list holds only itself, and the next line maps it to Admin, so it
        // counts as one of the admin's areas.
        Run(conn, "INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", id));
        Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id)", ("@User", Admin), ("@Id", id));
        Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 1, 1)", ("@Id", id), ("@Name", "Salesman " + id));
        Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @User)", ("@Id", id), ("@User", Admin));
        // The distributor sits in the new area; its Area text 'Area' is what follows the comma in
        // its list entry.
        Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, UserId) VALUES (@Id, @Name, @Id, 'Area', @Id)", ("@Id", id), ("@Name", "Dist " + id));
        Run(conn, "INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@Id, @Id, @Name)", ("@Id", id), ("@Name", "Div " + id));
        // One number serves as distributor, salesman and division id, since each lives in its own
        // table.
        return (id, id, id);
    }

    static async Task<Browser> OpenPage()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-20.000");
        // The 1020 tile answers with go('…'); the captured URL must carry a query string before it
        // is opened.
        var url = Regex.Match(await browser.Post("Btn-1020.000"), @"go\('([^']*)'\)").Groups[1].Value;
        Assert.StartsWith("AddDistDivisionSalesman.aspx?", url);
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task AddLinksTheDistributorsDivisionToTheSalesman()
    {
        var (dist, salesman, division) = MakeData();
        using var browser = await OpenPage();
        Assert.Contains("Add New", browser.Html);
        Assert.Contains($"value=\"{dist}\">Dist {dist}, Area</option>", browser.Html);
        Assert.Contains($"value=\"{salesman}\">Salesman {salesman}</option>", browser.Html);
        Assert.Contains($"value=\"{division}\">Div {division}</option>", browser.Html);
        // Only the dump mailer box is sent, so the saved row must have AutoDumpMailer true and
        // AutoNewPartyMailer false.
        await browser.Post("btAdd", ("LinkTo", "rbtnSalesman"), ("ddlDistributor", dist), ("ddlSalesman", salesman),
            ("lbDivision", division), ("chkAutoDumpMailer", "on"));
        Assert.Contains("Insert Succesfull", browser.Html);
        using var conn = Db();
        using var cmd = new SqlCommand("SELECT UserId, AutoDumpMailer, AutoNewPartyMailer FROM DistributorDivisionSalesman WHERE DistributorId = @Id AND DivisionId = @Division", conn);
        cmd.Parameters.AddWithValue("@Id", dist);
        cmd.Parameters.AddWithValue("@Division", division);
        using var reader = cmd.ExecuteReader();
        // Read returning true proves a row for this distributor and division exists.
        Assert.True(reader.Read());
        Assert.Equal(salesman, reader.GetString(0));
        Assert.True(reader.GetBoolean(1));
        Assert.False(reader.GetBoolean(2));
    }

    [Fact]
    public async Task AddWithoutADistributorAsksForOne()
    {
        var (_, salesman, division) = MakeData();
        using var browser = await OpenPage();
        // No ddlDistributor field is sent, so the page must give its prompt and save nothing.
        await browser.Post("btAdd", ("LinkTo", "rbtnSalesman"), ("ddlSalesman", salesman), ("lbDivision", division));
        Assert.Contains("Select Distributor,Division and Salesman", browser.Html);
        Assert.DoesNotContain("Insert Succesfull", browser.Html);
    }

    [Fact]
    public async Task AddWithNoDivisionChosenAsksForOne()
    {
        var (dist, salesman, _) = MakeData();
        using var browser = await OpenPage();
        // The division list is left out; the same prompt as for a missing distributor must come
        // back.
        await browser.Post("btAdd", ("LinkTo", "rbtnSalesman"), ("ddlDistributor", dist), ("ddlSalesman", salesman));
        Assert.Contains("Select Distributor,Division and Salesman", browser.Html);
        Assert.DoesNotContain("Insert Succesfull", browser.Html);
    }
}
