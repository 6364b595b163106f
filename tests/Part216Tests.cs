/*
 * Drives two sales-file import screens through a signed-in browser and checks what lands in
 * UnlinkedSales. Each test seeds a distributor with its file-type settings and writes a sales file
 * into the folder the screen reads. It then posts the screen's button and asserts row counts, sums
 * and where the file ended up. A finally block deletes the file, its backup copies and the rows
 * the test made, so reruns start clean. The first test also saves the IMPORTERROR setting before
 * the import and writes that value back afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Part 216: AltaTec's import, which CLImport.FileImport hands 051's TorrarixUtilities' "Import and create outlets" on
// to: a distributor's received sales file (IN_<DistributorId>_<yyyyMMdd>_<hash>.txt in the RECEIVEPATH setting's
// folder, site/Receive) in the fixed-width text layout it describes to Jet's text driver (stubs/OleDbExcel).
public class Part216Tests
{
    /// <summary>
    /// Draws a number from 1000000 up to int.MaxValue - 1 (at most ten digits) and left-pads it
    /// with zeros to 15 characters, so 123456789 becomes "000000123456789". A fresh id per run
    /// keeps tests from tripping over rows left by earlier runs.
    /// </summary>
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
        // Substring(9) keeps the id's last six characters, so the codes are seven characters long
        // and fit the ten-wide fields that Line pads them into; a longer code would spill into the
        // next column.
        string id = NewId(), customer = "C" + id.Substring(9), item = "I" + id.Substring(9);
        // Saves the setting's current value so the finally block can restore it.
        string error = Convert.ToString(Sql("SELECT Name FROM Settings WHERE Id = 'IMPORTERROR'"));
        // The DateFormat must match the day/month/year text that Line writes, or VoucherDate will
        // not parse to the asserted date. ERPCode is "E" plus the id's last seven characters.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1); INSERT INTO DistributorMaster (Id) VALUES (@p0);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileType, DateFormat) VALUES (@p0, 0, 5, 'dd/MM/yyyy')", id, "P216 Dist " + id, "E" + id.Substring(8));
        // The "N" format gives 32 hex digits without hyphens, so each run writes a differently
        // named file.
        string name = "IN_" + id + "_20250105_" + Guid.NewGuid().ToString("N") + ".txt";
        string file = Path.Combine(Browser.SiteFolder(), "Receive", name);
        // Both lines carry the same customer and item: one with 12 sold and 2 free, one with 30
        // sold and 0 free.
        File.WriteAllLines(file, new[] { Line("INV216A", "05/01/2025", customer, item, "12", "2"), Line("INV216B", "05/01/2025", customer, item, "30", "0") });
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "1514.000", "TorrarixUtilities.aspx");
            // The "$0" suffix names the first box of the process-flow check box list, so only that
            // step is ticked when btnSync posts.
            await browser.Post("btnSync", ("cblistProcessFlow$0", "1"));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0 AND CustomerCode = @p1 AND ItemCode = @p2", id, customer, item)));
            // 12 + 2 + 30 + 0 = 44 across both lines.
            Assert.Equal(44m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity + FreeQuantity) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            Assert.Equal(new DateTime(2025, 1, 5), Convert.ToDateTime(Sql("SELECT MAX(VoucherDate) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            // Two sale lines carry the code, yet exactly one link row is expected for it.
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM CustomerLink WHERE DistributorId = @p0 AND Code = @p1", id, customer)));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", id, item)));
            // The import moves the file out of Receive and into Import/BACKUPTXTPATH under the
            // same name.
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name)));
        }
        finally
        {
            // File.Delete does not throw when the file is already gone, so cleanup works whether
            // or not the import moved it.
            File.Delete(file);
            File.Delete(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name));
            Sql("DELETE FROM UnlinkedSales WHERE DistributorId = @p0; DELETE FROM CustomerLink WHERE DistributorId = @p0; DELETE FROM ItemLink WHERE DistributorId = @p0;" +
                "DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0; UPDATE Settings SET Name = @p1 WHERE Id = 'IMPORTERROR'", id, error);
        }
    }
    // 302's Import One Distributor Differential reads a differential distributor's CSV sales file (SND_<ERPCode>_SALE.csv
    // in PeriodRejectedDiff) through AltaTec's CSV reader: a blank line between its lines loses none of them.
    [Fact]
    public async Task ABlankLineInADifferentialSalesFileLosesNoLines()
    {
        // Substring(7) keeps the last eight characters of a 15-character id as a short tag for
        // names and the ERP code.
        string tag = NewId().Substring(7), area = NewId(), dist = NewId();
        // The area is its own parent and is mapped to user 000000000000001, the Admin id used
        // elsewhere in these tests.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0)", area, "P216 Area " + tag);
        // IsDifferentialImport 1 with FileSequence 'SALE' matches the _SALE part of the file name.
        // The DateFormat's abbreviated month matches the text written in the file.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1); INSERT INTO DistributorMaster (Id) VALUES (@p0);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileSequence, FileType, FileExtension, DateFormat) VALUES (@p0, 1, 'SALE', 3, 20, 'dd/MMM/yyyy')", dist, "P216 Dist " + tag, "E" + tag, area);
        string name = "SND_E" + tag + "_SALE.csv", file = Path.Combine(Browser.SiteFolder(), "PeriodRejectedDiff", name);
        // Each record has ten quoted fields, and an empty line ("\r\n\r\n") sits between the two
        // records.
        File.WriteAllText(file, "\"V1\",\"05/Jan/2025\",\"C1\",\"SOAP1\",\"12\",\"0\",\"\",\"\",\"1\",\"5\"\r\n\r\n" +
            "\"V2\",\"05/Jan/2025\",\"C1\",\"OIL7\",\"3\",\"0\",\"\",\"\",\"1\",\"8\"\r\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4828.000", "ImportOneDistributorDifferential.aspx");
            // The dropdown's value is the distributor id followed directly by its ERP code, with
            // no separator.
            await browser.Post("btnImport", ("ddlDistributor", dist + "E" + tag));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0 AND VoucherNumber IN ('V1', 'V2')", dist)));
        }
        finally
        {
            File.Delete(file);
            File.Delete(Path.Combine(Browser.SiteFolder(), "WholeFileBackup", name));
            // long.Parse drops the zero padding, so "000000123456789" matches backups named
            // IN_123456789_*.
            foreach (var f in Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH"), "IN_" + long.Parse(dist) + "_*")) File.Delete(f);
            // Child rows are deleted before the PDistributor row they refer to.
            Sql("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @p0; DELETE FROM DistributorMaster WHERE Id = @p0; DELETE FROM UnlinkedSales WHERE DistributorId = @p0;" +
                "DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0; DELETE FROM DistributorDeletePeriod WHERE DistributorId = @p0; DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0", dist);
            Sql("DELETE FROM UserAreaMapping WHERE UserAreaId = @p0; DELETE FROM AreaParentList WHERE AreaId = @p0", area);
        }
    }
}
