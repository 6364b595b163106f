using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 023: IFI Bulk Import (Imports) runs the importing flow for the distributors chosen: their sales lines that the
// file inspection tool has read from their files go to Sales where the customer and item codes are linked, to
// UnlinkedSales where not. No page in the build makes distributors or reads their files, so the test writes the
// distributor, its links and the lines of a small sales file to the database stand-in, as that tool leaves them.
public class Part023Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static SqlConnection Connect()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static void Sql(string sql, params object[] values)
    {
        using var conn = Connect();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static object Scalar(string sql, string id)
    {
        using var conn = Connect();
        using var cmd = new SqlCommand(sql, conn);
        cmd.Parameters.AddWithValue("@p0", id);
        return cmd.ExecuteScalar();
    }

    static async Task<Browser> OpenImport()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('IFIBulkImport.aspx')", await browser.Post("Btn-1230.000"));
        await browser.Open("IFIBulkImport.aspx");
        return browser;
    }

    [Fact]
    public async Task ImportsTheChosenDistributorsFileIntoSalesAndUnlinkedSales()
    {
        string dist = NewId(), erp = "E023" + dist.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, "P023 Dist " + dist, erp);
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'C1', 'Shop', '000000000000123')", dist);
        Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'I1', 'Soap', '000000000000456')", dist);
        // The file: voucher, date, customer code, item code, quantity, free quantity; C9 is linked to no customer.
        var file = "VoucherNumber,VoucherDate,CustomerCode,ItemCode,SaleQuantity,FreeQuantity\n" + erp + "V1,2024-03-01,C1,I1,5,1\n" + erp + "V2,2024-03-02,C9,I1,7,0\n";
        foreach (var line in file.Trim().Split('\n')[1..])
        {
            var f = line.Split(',');
            Sql("INSERT INTO IMP00_Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, Status) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 1)",
                dist, f[0], DateTime.Parse(f[1]), f[2], f[3], decimal.Parse(f[4]), decimal.Parse(f[5]));
        }

        using var browser = await OpenImport();
        var page = await browser.Post("btnGetDetails", ("txtSearch", erp), ("chkShowGridView1", "on"));
        Assert.Contains($"<td>P023 Dist {dist}</td><td>{erp}</td><td>2</td>", page);
        Assert.DoesNotMatch("<input[^>]*name=\"btnStartImporting\"[^>]*disabled", page);

        var box = Regex.Match(page, "name=\"(gridView\\$ctl02\\$checkbox)\"").Groups[1].Value;
        page = await browser.Post("btnStartImporting", ("txtSearch", erp), ("chkShowGridView1", "on"), (box, "on"));
        Assert.Contains("Importing completed successfully", page);
        // The distributor has left the list to import and is among the imported, with its two lines.
        Assert.DoesNotContain("name=\"gridView$ctl02$checkbox\"", page);
        Assert.Contains($"<td>{int.Parse(dist)}</td><td>P023 Dist {dist}</td><td>{erp}</td><td>2</td>", page);

        Assert.Equal("000000000000123|000000000000456", Scalar("SELECT CustomerId + '|' + ItemId FROM Sales WHERE DistributorId = @p0", dist));
        Assert.Equal(5m, Convert.ToDecimal(Scalar("SELECT SUM(SaleQuantity) FROM Sales WHERE DistributorId = @p0", dist)));
        Assert.Equal(erp + "V2", Scalar("SELECT VoucherNumber FROM UnlinkedSales WHERE DistributorId = @p0", dist));
        Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IMP00_Sales WHERE DistributorId = @p0 AND Status <> 4", dist)));
        Assert.Equal("0", Scalar("SELECT Name FROM Settings WHERE Id = @p0", "BlockImportingProcess"));
    }

    [Fact]
    public async Task StartWhenOnlyTheImportedListFoundTheDistributorDoesNotFail()
    {
        string dist = NewId(), erp = "E023" + dist.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, "P023 Done " + dist, erp);
        Sql("INSERT INTO IMP00_Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, Status) VALUES (@p0, @p1, @p2, 'C1', 'I1', 5, 0, 4)",
            dist, erp + "V1", new DateTime(2024, 3, 1));

        using var browser = await OpenImport();
        // Nothing of the distributor waits for import, but its imported lines leave Start offered.
        var page = await browser.Post("btnGetDetails", ("txtSearch", erp), ("chkShowGridView1", "on"));
        Assert.DoesNotMatch("<input[^>]*name=\"btnStartImporting\"[^>]*disabled", page);
        page = await browser.Post("btnStartImporting", ("txtSearch", erp), ("chkShowGridView1", "on"));
        Assert.Contains($"<td>P023 Done {dist}</td>", page);
    }

    [Fact]
    public async Task AnUnknownDistributorFindsNoData()
    {
        using var browser = await OpenImport();
        var page = await browser.Post("btnGetDetails", ("txtSearch", "P023 nobody " + Guid.NewGuid().ToString("N")));
        Assert.Contains("Data not found", page);
        Assert.DoesNotContain("name=\"gridView$ctl02$checkbox\"", page);
    }
}
