/*
 * Checks that an order entered on the Purchase Order Entry screen reaches the purchase-order
 * portal with each line's quantity and value. The test writes a distributor user with its
 * distributor, area and group rows in one batch and drops a price list named after the distributor
 * into POPORTAL_DATA/pricelists. It then picks the distributor, checks the message for an empty
 * order, submits two quantities and reads the saved order back from POPORTAL_DATA/orders.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 085: Purchase Order Entry (Transactions), on a distributor's price list that the test gives the purchase-order
// portal stand-in (stubs/poportal); the order is saved to the portal.
public class Part085Tests
{
    /// <summary>
    /// Opens a new connection for each call; a text with several statements joined by semicolons
    /// runs as one batch sharing the same parameters.
    /// </summary>
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Fifteen-digit zero-padded id from a random number of at least 1000000.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task PurchaseOrderEntrySavesTheOrderedItemsWithTheirValues()
    {
        string user = NewId(), dist = NewId(), area = NewId(), group = NewId(), name = "!085 Distributor " + dist;
        // @U serves as both the user's Id and Login; the area is its own parent, and mapping user
        // 000000000000001 to it puts the distributor in the admin's list.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@U, @N, @U, 'x', 3, 1);" +
            "INSERT INTO DistributorMaster (Id, UserId) VALUES (@D, @U); INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@D, 'AREA', @A);" +
            "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, '085 Area', @A); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @A);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, UserId, IsActive, DistributorGroupId) VALUES (@D, @N, @E, @U, 1, @G)",
            ("@U", user), ("@N", name), ("@D", dist), ("@A", area), ("@G", group), ("@E", "E085-" + dist));
        // CreateDirectory returns the existing folder when it is already there, so repeated runs
        // do not fail.
        var folder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("POPORTAL_DATA"), "pricelists")).FullName;
        // The file name carries the distributor id; the CP prices 12.40, 7.25 and 3.00 drive the
        // order values checked at the end.
        File.WriteAllText(Path.Combine(folder, dist + ".json"),
            "[{\"ModelId\":\"8501\",\"Model\":\"085 Soap\",\"CP\":\"12.40\"},{\"ModelId\":\"8502\",\"Model\":\"085 Oil\",\"CP\":\"7.25\"},{\"ModelId\":\"8503\",\"Model\":\"085 Salt\",\"CP\":\"3.00\"}]");

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('PurchaseOrderEntry.aspx')", await browser.Post("Btn-1850.000"));
        Assert.Contains(name, await browser.Open("PurchaseOrderEntry.aspx"));

        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", dist));
        Assert.Contains("E085-" + dist, page);
        Assert.Contains("085 Salt", page);
        // Collects the names of the quantity boxes in page order, so each posted quantity goes to
        // a known item.
        var boxes = Regex.Matches(page, "name=\"([^\"]*TxtOrderQuantity)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(3, boxes.Length);  // Soap and Oil on the left, Salt on the right
        // Submitting without any quantity gives this message instead of an order.
        Assert.Contains("Please enter order quantity", await browser.Post("BtnSubmitOrder", ("ddlDistributor", dist), ("ddlShippingTo", dist)));

        // A saved order redirects to the listing page, which the browser reports as an Exception
        // carrying the URL; ThrowsAsync needs exactly that type.
        var saved = await Assert.ThrowsAsync<Exception>(() => browser.Post("BtnSubmitOrder", ("ddlDistributor", dist), ("ddlShippingTo", dist),
            (boxes[0], "5"), (boxes[2], "2")));
        Assert.Contains("PurchaseOrderEntryListing.aspx", saved.Message);  // the order list, which no part holds
        // Single throws unless exactly one order file belongs to this distributor, which keeps
        // orders from other runs out.
        var order = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("POPORTAL_DATA"), "orders"))
            .Select(f => JsonNode.Parse(File.ReadAllText(f))).Single(o => (string)o["DistributorId"] == dist);
        Assert.Equal(dist, (string)order["BillingTo"]);
        var lines = order["PurchaseOrderDetails"].AsArray().Select(d => (string)d["ItemId"] + ":" + (string)d["OrderQuantity"] + ":" + (string)d["OrderValue"]);
        // 5 × 12.40 = 62.00 for Soap and 2 × 3.00 = 6.00 for Salt; Oil, left empty, has no line.
        Assert.Equal(new[] { "8501:5:62.00", "8503:2:6.00" }, lines);
    }
}
