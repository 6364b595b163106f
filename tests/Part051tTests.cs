/*
 * Runs steps of the utilities screen and checks the rows they change: uploading areas and
 * uploading fulfilled orders. A step is chosen by posting one item of cblistProcessFlow with its
 * value. Each test first writes its rows straight into SalesDB through Run. The areas test also
 * reads the file the order service keeps for the id it answered, found under ORDERSERVICE_DATA.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 051: TorrarixUtilities (Imports), its areas step against the order service stand-in (stubs/orderservice).
public class Part051tTests
{
    static object Run(string sql, params object[] values)
    {
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433"};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Upload areas: an area the service does not hold is posted; the id it answers becomes the area's ERPCode
    // and the area id of the outlets of its customers.
    [Fact]
    public async Task UploadAreasPostsANewAreaAndKeepsTheServicesId()
    {
        // The area's name ends in its id's last 7 digits, so it can be found in the service's
        // file.
        string area = NewId(), customer = NewId(), name = "051 Area " + area.Substring(8);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1)", area, name);
        Run("INSERT INTO PCustomer (CustomerId, AreaId) VALUES (@p0, @p1)", customer, area);
        // The outlet of the area's customer, whose TorrarixAreaID the step should fill.
        Run("INSERT INTO Outlets (CustomerId) VALUES (@p0)", customer);
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('TorrarixUtilities.aspx')", await browser.Post("Btn-1514.000"));
        Assert.Contains("Upload areas", await browser.Open("TorrarixUtilities.aspx"));
        // Posting item $1 with value 2 ticks only the areas step.
        await browser.Post("btnSync", ("cblistProcessFlow$1", "2"));
        string id = Convert.ToString(Run("SELECT ERPCode FROM SubGroupMaster WHERE Id = @p0", area));
        // The id the service answered is stored as ERPCode and must be a positive number.
        Assert.True(int.Parse(id) > 0);
        Assert.Equal(id, Convert.ToString(Run("SELECT TorrarixAreaID FROM Outlets WHERE CustomerId = @p0", customer)));
        // The service keeps each posted area as areas/{id}.xml, and that file must hold the area's
        // name and id.
        string kept = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("ORDERSERVICE_DATA"), "areas", id + ".xml"));
        Assert.Contains(name, kept);
        Assert.Contains(area, kept);
    }
    // Upload fulfilled orders: a sale paid by a cheque with no date is sent; a sale with no outlet is not.
    [Fact]
    public async Task UploadFulfilledOrdersSendsAChequeSaleWithoutDateAndSkipsOneWithoutOutlet()
    {
        string dist = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@p0, '051 Dist', 'E051')", dist);
        // MAX(ID), read right after the insert, is taken as the new sale's id.
        int sent = Convert.ToInt32(Run("INSERT INTO TorrarixSalesMaster (DistributorId, OutletID, TorrarixOrderid, DistInvoiceID, ForDate, Amount, Mode, IsUploaded) VALUES (@p0, '7', 'O051', 'I051', '2025-03-01', 10, 'check', 0); SELECT MAX(ID) FROM TorrarixSalesMaster", dist));
        // The same sale under another invoice, with an empty OutletID.
        int kept = Convert.ToInt32(Run("INSERT INTO TorrarixSalesMaster (DistributorId, OutletID, TorrarixOrderid, DistInvoiceID, ForDate, Amount, Mode, IsUploaded) VALUES (@p0, '', 'O051', 'J051', '2025-03-01', 10, 'check', 0); SELECT MAX(ID) FROM TorrarixSalesMaster", dist));
        foreach (var id in new[] { sent, kept })
        {
            // Each sale gets one line of 2 units at 5 and a cheque payment whose date is NULL.
            Run("INSERT INTO TorrarixSalesDetails (SalesMasterID, SkuID, Units, Rate) VALUES (@p0, '1', 2, 5)", id);
            Run("INSERT INTO TorrarixSalesPayment (SalesMasterID, ChequeNo, ChequeDate) VALUES (@p0, '051', NULL)", id);
        }
        using var browser = await Browser.AdminOnScreen("30.000", "1514.000", "TorrarixUtilities.aspx");
        // Item $4 with value 5 ticks the fulfilled orders step.
        await browser.Post("btnSync", ("cblistProcessFlow$4", "5"));
        // Only the sale with an outlet is marked uploaded; the one without stays unsent.
        Assert.True(Convert.ToBoolean(Run("SELECT IsUploaded FROM TorrarixSalesMaster WHERE ID = @p0", sent)));
        Assert.False(Convert.ToBoolean(Run("SELECT IsUploaded FROM TorrarixSalesMaster WHERE ID = @p0", kept)));
    }
}
