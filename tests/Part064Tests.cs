/*
 * Exercises the Opening Stock Entry page end to end: each test seeds a distributor in an area
 * mapped to the admin, an item and a case unit, opens the page through the menu, posts the grid
 * and reads back the OpeningStock row. Only the first test seeds purchases, sales and a price
 * list, so the page has an expected stock and a rate to work from. Screen must run before any
 * post, because it walks the menu and then opens the page. Every database call opens its own
 * connection, so no seeded batch shares a transaction with the page.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 064: Opening Stock Entry (Database/Data/ControlMaster.sql, 1640), opened from the menu. No built page makes
// a distributor's purchases, sales or price lists, so the test writes them to the database stand-in.
public class Part064Tests
{
    /// <summary>
    /// The seeded area is mapped to this user id, which is how the seeded distributor reaches the
    /// admin's distributor list.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Takes the port from SQL_PORT, or 1433 when it is unset, and returns an open connection that
    /// the caller must dispose.
    /// </summary>
    static SqlConnection Connect()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Runs one batch with named parameters and returns the first column of the first row. Inserts
    /// and deletes give no row, so their result is ignored.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values)
    {
        using var conn = Connect();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Gives a random number from 1000000 up to int.MaxValue - 1, which is 7 to 10 digits. Padded
    /// to 15 characters, it serves as an id, so repeated runs rarely collide.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    /// <summary>
    /// Posting the menu group first is what brings up button 1640, and its reply must hold the go()
    /// call before the page is opened directly.
    /// </summary>
    static async Task<Browser> Screen()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('OpeningStockEntry.aspx')", await browser.Post("Btn-1640.000"));
        await browser.Open("OpeningStockEntry.aspx");
        return browser;
    }

    [Fact]
    public async Task OpeningStockEntrySavesTheCountLessTheExpectedStockAtThePriceListsRate()
    {
        string tag = Tag(), area = tag.PadLeft(15, '0'), dist = Tag().PadLeft(15, '0'), item = Tag().PadLeft(15, '0');
        string div = Tag().PadLeft(15, '0'), uom = Tag(), name = "064 Dist " + tag;
        // The page binds the price list's id as a smallint.
        string list = Run("SELECT ISNULL(MAX(ID), 0) + 1 FROM PriceListMaster WHERE ID < 30000").ToString();
        // Purchases give 28 + 2 free = 30 units and sales give 6 + 5. BPC 12, with the unit
        // converting through PITEM.BPC, makes one case 12 units. The rate is 5.5.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@A, @A);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @A);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, @N, @A);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId, Division, BPC) VALUES (@I, '064 Item', @V, @VN, 12);" +
            " INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (@M, @MN, 1, 'PITEM.BPC');" +
            " INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@D, 'P1', '2024-03-01', @I, 28, 2);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES" +
            " (@D, 'S1', '2024-03-02', @I, 6, 0), (@D, 'S2', '2024-03-20', @I, 5, 0);" +
            " INSERT INTO PriceListMaster (ID, PriceListDescription, Sequence) VALUES (@L, '064 List', 1);" +
            " INSERT INTO PriceListDetails (PriceListID, ItemID, RatePerUnit) VALUES (@L, @I, 5.5);" +
            " INSERT INTO AreaPriceList (GroupId, SubGroupId, PriceListID, FromDate, ToDate) VALUES ('DISTRIBUTOR', @D, @L, '2024-01-01', '1900-01-01')",
            ("@A", area), ("@U", Admin), ("@D", dist), ("@N", name), ("@I", item), ("@V", div), ("@VN", "064 Division " + tag),
            ("@M", uom), ("@MN", "064 Case " + tag), ("@L", list));
        // Only the unit row is deleted afterwards; the other seeded rows stay in the database.
        try
        {
            using var browser = await Screen();
            // The distributor option proves the seeded area reached the admin's list.
            Assert.Contains(">" + name + "</option>", browser.Html);
            Assert.Contains(">Challan Date</option>", browser.Html);
            (string, string)[] form = { ("ddlDistributor", dist), ("ddlDivision", div), ("ddlUOM", uom), ("ddlInvTP", "0"), ("txtOpeningDate", "05/Mar/2024") };
            // As on 5 March: 30 bought less 6 sold (the sale of the 20th comes later) = 24 units, 2 whole cases of 12.
            var page = await browser.Post("btnOk", form);
            // Whitespace before each tag is collapsed so the pattern can match cell to cell. The
            // optional (\.0+) accepts 24 printed as 24.00.
            Assert.Matches("<td>064 Item</td>.*?<td>12</td>.*?<td>2 \\(24(\\.0+)?\\)</td>", Regex.Replace(page, "\\s+<", "<"));
            // The row's text box name carries a generated prefix, so it is read from the page. The
            // capture ends with txtCases itself.
            var cases = Regex.Match(page, "name=\"([^\"]*txtCases)\"").Groups[1].Value;
            // 3 cases counted = 36 units: 12 more than expected, at 5.50 = 66.
            page = await browser.Post("btnUpdate", form[0], form[1], form[2], form[3], form[4], (cases, "3"));
            Assert.Contains("Updated Successfully", page);
            using (var conn = Connect())
            using (var cmd = new SqlCommand("SELECT Stock, Rate, Value, PriceListId FROM OpeningStock WHERE DistributorId = @D AND ItemId = @I", conn))
            {
                cmd.Parameters.AddWithValue("@D", dist);
                cmd.Parameters.AddWithValue("@I", item);
                using var row = cmd.ExecuteReader();
                Assert.True(row.Read());
                // Stock is 36 - 24 = 12 and Value is 12 × 5.5 = 66. PriceListId must be the list
                // created above.
                Assert.Equal((12m, 5.5m, 66m, list), (Convert.ToDecimal(row[0]), Convert.ToDecimal(row[1]), Convert.ToDecimal(row[2]), row[3].ToString()));
            }
            // The stock now reads as counted.
            page = await browser.Post("btnOk", form);
            // After the save, the expected stock for the same date matches the count: 3 cases, 36
            // units.
            Assert.Matches("<td>3 \\(36(\\.0+)?\\)</td>", Regex.Replace(page, "\\s+<", "<"));
        }
        finally
        {
            // Other screens list every unit (ImportItemMasterCSV heads a column for each).
            Run("DELETE FROM UOMMaster WHERE Id = @M", ("@M", uom));
        }
    }

    /// <summary>
    /// No purchases, sales or price list are seeded here, so nothing is expected and the whole
    /// count is saved.
    /// </summary>
    [Fact]
    public async Task OpeningStockEntryCountsTheLooseBottlesWithTheCases()
    {
        string tag = Tag(), area = tag.PadLeft(15, '0'), dist = Tag().PadLeft(15, '0'), item = Tag().PadLeft(15, '0');
        string div = Tag().PadLeft(15, '0'), uom = Tag();
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@A, @A);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @A);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, @N, @A);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId, Division, BPC) VALUES (@I, '064 Item', @V, @VN, 12);" +
            " INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (@M, @MN, 1, 'PITEM.BPC')",
            ("@A", area), ("@U", Admin), ("@D", dist), ("@N", "064 Dist " + tag), ("@I", item), ("@V", div), ("@VN", "064 Division " + tag),
            ("@M", uom), ("@MN", "064 Case " + tag));
        try
        {
            using var browser = await Screen();
            (string, string)[] form = { ("ddlDistributor", dist), ("ddlDivision", div), ("ddlUOM", uom), ("ddlInvTP", "0"), ("txtOpeningDate", "05/Mar/2024") };
            // The capture here stops before txtCases. Appending txtCases and txtBottles to it
            // names both fields of the same grid row.
            var cases = Regex.Match(await browser.Post("btnOk", form), "name=\"([^\"]*)txtCases\"").Groups[1].Value;
            // 1 case of 12 and 4 loose bottles counted, none expected: 16 units.
            Assert.Contains("Updated Successfully", await browser.Post("btnUpdate", form[0], form[1], form[2], form[3], form[4],
                (cases + "txtCases", "1"), (cases + "txtBottles", "4")));
            // One case of 12 plus 4 bottles gives 16, less 0 expected.
            Assert.Equal(16m, Convert.ToDecimal(Run("SELECT Stock FROM OpeningStock WHERE DistributorId = @D AND ItemId = @I", ("@D", dist), ("@I", item))));
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id = @M", ("@M", uom));
        }
    }

    [Fact]
    public async Task OpeningStockEntryAsksForTheDate()
    {
        using var browser = await Screen();
        // Posting an empty date must make the page ask for one instead of showing the grid.
        Assert.Contains("Select Date", await browser.Post("btnOk", ("txtOpeningDate", "")));
    }
}
