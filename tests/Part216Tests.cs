using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Part 216: AltaTec's import, which CLImport.FileImport hands 051's TorrarixUtilities' "Import and create outlets" on
// to: a distributor's received sales file (IN_<DistributorId>_<yyyyMMdd>_<hash>.txt in the RECEIVEPATH setting's
// folder, site/Receive) in the fixed-width text layout it describes to Jet's text driver (stubs/OleDbExcel).
public class Part216Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // Vouchernumber, Voucherdate, vendorcode, productcode, salequantity, freequantity, chalannumber, expirydate (10
    // wide each), packing (3), prst (10).
    static string Line(string voucher, string date, string customer, string item, string sale, string free) =>
        string.Concat(voucher.PadRight(10), date.PadRight(10), customer.PadRight(10), item.PadRight(10), sale.PadRight(10),
            free.PadRight(10), "CH1".PadRight(10), date.PadRight(10), "1".PadRight(3), "100".PadRight(10));

    [Fact]
    public async Task ImportAndCreateOutletsReadsAReceivedSalesFile()
    {
        string id = NewId(), customer = "C" + id.Substring(9), item = "I" + id.Substring(9);
        string error = Convert.ToString(Sql("SELECT Name FROM Settings WHERE Id = 'IMPORTERROR'"));
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1); INSERT INTO DistributorMaster (Id) VALUES (@p0);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileType, DateFormat) VALUES (@p0, 0, 5, 'dd/MM/yyyy')", id, "P216 Dist " + id, "E" + id.Substring(8));
        string name = "IN_" + id + "_20250105_" + Guid.NewGuid().ToString("N") + ".txt";
        string file = Path.Combine(Browser.SiteFolder(), "Receive", name);
        File.WriteAllLines(file, new[] { Line("INV216A", "05/01/2025", customer, item, "12", "2"), Line("INV216B", "05/01/2025", customer, item, "30", "0") });
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "1514.000", "TorrarixUtilities.aspx");
            await browser.Post("btnSync", ("cblistProcessFlow$0", "1"));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0 AND CustomerCode = @p1 AND ItemCode = @p2", id, customer, item)));
            Assert.Equal(44m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity + FreeQuantity) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            Assert.Equal(new DateTime(2025, 1, 5), Convert.ToDateTime(Sql("SELECT MAX(VoucherDate) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM CustomerLink WHERE DistributorId = @p0 AND Code = @p1", id, customer)));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", id, item)));
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name)));
        }
        finally
        {
            File.Delete(file);
            File.Delete(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name));
            Sql("DELETE FROM UnlinkedSales WHERE DistributorId = @p0; DELETE FROM CustomerLink WHERE DistributorId = @p0; DELETE FROM ItemLink WHERE DistributorId = @p0;" +
                "DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0; UPDATE Settings SET Name = @p1 WHERE Id = 'IMPORTERROR'", id, error);
        }
    }
}
