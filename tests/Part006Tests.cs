/*
 * Integration tests that seed rows straight into the SalesDB database over SQL and then drive the
 * web pages through a Browser helper. Each test opens a tile from the menu, posts form buttons,
 * and checks both the returned HTML and the rows left in the database. Each test makes a fresh
 * random 15-digit id so that its rows and matches don't collide with other runs. Seeding must
 * finish before the page is opened, because the distributor list and the search show those rows.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 006: Promotion Master (Masters) and Return Device (Administration). No page in the build makes
// distributors, item links, promotions or devices, so the tests write their own to the database stand-in.
public class Part006Tests
{
    /// <summary>
    /// The user id the seeded areas are mapped to; the return test expects it as the editor of the
    /// activity row, so it must match the user the Browser works as.
    /// </summary>
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        // SQL_PORT lets the runner point at another port; when unset it falls back to 1433.
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Runs a statement with named parameters given as (name, value) pairs; each name must carry
    /// the @ used in the SQL, and the connection must already be open.
    /// </summary>
    static void Run(SqlConnection conn, string sql, params (string, object)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Presses the menu group button, then the tile button, and takes the first quoted argument of
    /// go('...') from the tile's reply; if no go call is found, the url is an empty string.
    /// </summary>
    static async Task<(Browser Browser, string Url)> OpenFromMenu(string group, string tile)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        var url = Regex.Match(await browser.Post("Btn-" + tile), @"go\('([^']*)'\)").Groups[1].Value;
        return (browser, url);
    }

    [Fact]
    public async Task SearchListsTheDistributorsItemsWithTheirPromotionDates()
    {
        // Next gives 1000000 up to int.MaxValue - 1, at most 10 digits, so padding always yields
        // 15 characters, e.g. 1234567 becomes 000000001234567.
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');  // as the program's ids
        using (var conn = Db())
        {
            // Maps the area to itself as parent and to the user, then adds a distributor in that
            // area with two items, A and B.
            Run(conn, "INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", id));
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id)", ("@User", Admin), ("@Id", id));
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@Id, @Name, @Id)", ("@Id", id), ("@Name", "Dist " + id));
            Run(conn, "INSERT INTO ItemLink (DistributorId, Code, Name) VALUES (@Id, @Code, 'Soap')", ("@Id", id), ("@Code", id + "A"));
            Run(conn, "INSERT INTO ItemLink (DistributorId, Code, Name) VALUES (@Id, @Code, 'Oil')", ("@Id", id), ("@Code", id + "B"));
            // The ID is given explicitly as the current row count plus 1000; only item B gets a
            // promotion.
            Run(conn, "INSERT INTO PromotionMaster (ID, DistributorId, DistProductCode, FromDate, ToDate) VALUES ((SELECT COUNT(*) + 1000 FROM PromotionMaster), @Id, @Code, '2024-03-05', '2024-04-30')",
                ("@Id", id), ("@Code", id + "B"));
        }

        var (browser, url) = await OpenFromMenu("10.000", "1060.000");
        // The discard name still keeps the using, so the browser is disposed at the end of the
        // test.
        using var _ = browser;
        Assert.Equal("PromotionMaster.aspx", url);
        await browser.Open(url);
        Assert.Contains($"<option value=\"{id}\">Dist {id}</option>", browser.Html);
        Assert.Contains("Item Code:", browser.Html);

        var result = await browser.Post("btSearch", ("ddlDistributor", id), ("txtCode", id));
        // Matches each table row that contains the id; the tempered token stops at the first
        // </tr>, so a match can't span two rows, and Singleline lets the dot cross newlines.
        var rows = Regex.Matches(result, "<tr>(?:(?!</tr>).)*" + id + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline);
        Assert.Equal(2, rows.Count);
        Assert.Contains("Soap", rows[0].Value);  // ordered by code; no promotion, no dates
        Assert.DoesNotContain("2024", rows[0].Value);
        Assert.Contains("Oil", rows[1].Value);
        Assert.Contains("05-Mar-2024", rows[1].Value);
        Assert.Contains("30-Apr-2024", rows[1].Value);

        // The export posts the same filter and its reply is matched as text for the heading, the
        // item code and the date.
        var sheet = await browser.Post("btnExcel", ("ddlDistributor", id), ("txtCode", id));
        Assert.Contains("Company Name:-", sheet);
        Assert.Contains("Promotion Master", sheet);
        Assert.Contains(id + "A", sheet);
        Assert.Contains("05-Mar-2024", sheet);
    }

    [Fact]
    public async Task ResetTakesAwayThePageButtonsOfTheClearedSearch()
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", id));
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id)", ("@User", Admin), ("@Id", id));
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@Id, @Name, @Id)", ("@Id", id), ("@Name", "Dist " + id));
            Run(conn, "INSERT INTO ItemLink (DistributorId, Code, Name) VALUES (@Id, @Code, 'Soap')", ("@Id", id), ("@Code", id + "A"));
        }

        var (browser, url) = await OpenFromMenu("10.000", "1060.000");
        using var _ = browser;
        await browser.Open(url);
        Assert.Contains("id=\"dgCenterNav\"", await browser.Post("btSearch", ("ddlDistributor", id), ("txtCode", id)));
        // The page buttons page through the search result, which Reset clears.
        Assert.DoesNotContain("id=\"dgCenterNav\"", await browser.Post("btReset"));
    }

    [Fact]
    public async Task ReturnTakesTheDeviceBackFromItsUser()
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');  // as the program's ids
        using (var conn = Db())
            Run(conn, "INSERT INTO AssetMaster (Id, UserId, Imei, IsActive) VALUES (@Id, @Id, @Imei, 1)", ("@Id", id), ("@Imei", "IMEI" + id));

        // Only the url prefix is checked; the page is then opened with a query naming the seeded
        // user and IMEI.
        var (browser, url) = await OpenFromMenu("60.000", "1061.000");
        using var _ = browser;
        Assert.StartsWith("ReturnDevice.aspx?", url);
        await browser.Open($"ReturnDevice.aspx?UserId={id}&Imei=IMEI{id}");
        var result = await browser.Post("btnReturn", ("txtRemark", "Screen broken"));
        // A reply carrying a script that closes the window is taken as success.
        Assert.Contains("self.window.close()", result);

        using var db = Db();
        // Joins the activity row to its activity name and, by IMEI, to the asset, so one row shows
        // both the logged return and the asset's new state.
        using var cmd = new SqlCommand("SELECT d.AssetId, d.Remarks, d.LastEditedBYId, a.Name, m.UserId, m.IsActive FROM AssetActivityDetails d " +
            "JOIN ActivityMaster a ON a.Id = d.ActivityId JOIN AssetMaster m ON m.Imei = d.ImeiNO WHERE d.UserId = @Id", db);
        cmd.Parameters.AddWithValue("@Id", id);
        using var reader = cmd.ExecuteReader();
        Assert.True(reader.Read());
        Assert.Equal(id, reader.GetString(0));
        Assert.Equal("Screen broken", reader.GetString(1));
        Assert.Equal(Admin, reader.GetString(2));
        Assert.Equal("Returned", reader.GetString(3));
        // After the return the asset has no user and is inactive; the second Read confirms exactly
        // one activity row was written for that user.
        Assert.True(reader.IsDBNull(4));
        Assert.False(reader.GetBoolean(5));
        Assert.False(reader.Read());
    }
}
