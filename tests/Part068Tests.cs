/*
 * Tests the single-distributor import from the Imports menu. Prepare seeds a distributor with an
 * ERP code and a dd/MM/yyyy file setting, writes its sales file into the Inspected folder under
 * the site, and opens the page. After the import, a good file yields UnlinkedSales rows and a
 * transfer code, and the file is moved to OldBackup. A bad date loads nothing and leaves the file
 * where it was.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 068: Import One Distributor (Imports), AltaTec's import of one distributor's inspected files: the test makes
// a distributor in the admin's area with CSV files dated dd/MM/yyyy and puts its sales file (SND_<ERPCode>_SALE.txt)
// in the inspected folder (the InspectedFilePath setting's, site/Inspected).
public class Part068Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // A distributor in an area under the admin's, its settings, and its sales file; the page opened from the menu.
    static async Task<(Browser Browser, string Id, string Erp, string Name, string File)> Prepare(params string[] lines)
    {
        // Substring(8) keeps the last 7 digits of the 15-character id, so the ERP code is "E" plus
        // 7 digits. The page name embeds the ERP code.
        string id = NewId(), area = NewId(), erp = "E" + id.Substring(8), name = "P068 Dist " + erp;
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, 'P068', @p1);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p2, @p3, @p4, @p1, 1); INSERT INTO DistributorMaster (Id) VALUES (@p2);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileType, DateFormat) VALUES (@p2, 0, 3, 'dd/MM/yyyy')", Admin, area, id, name, erp);
        var inspected = Path.Combine(Browser.SiteFolder(), "Inspected");
        Directory.CreateDirectory(inspected);
        // OldBackup is created up front as the folder the file is expected to land in after a good
        // import.
        Directory.CreateDirectory(Path.Combine(Browser.SiteFolder(), "OldBackup"));
        string file = Path.Combine(inspected, "SND_" + erp + "_SALE.txt");
        File.WriteAllLines(file, lines);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('ImportOneDsitributor.aspx?Id=2')", await browser.Post("Btn-1680.000"));
        Assert.Contains(name, await browser.Open("ImportOneDsitributor.aspx?Id=2"));
        return (browser, id, erp, name, file);
    }

    [Fact]
    public async Task ImportOneDistributorReadsItsSalesFile()
    {
        var (browser, id, erp, name, file) = await Prepare(
            "\"INV0000001\",\"05/01/2025\",\"CUST000001\",\"ITEM000001\",\"12\",\"2\"",
            "\"INV0000002\",\"09/01/2025\",\"CUST000002\",\"ITEM000001\",\"30\",\"0\"");
        using (browser)
        {
            // The distributor option's value is the id followed directly by the ERP code.
            Assert.Contains("Import Data For " + name + " Completed", await browser.Post("btnImport", ("ddlDistributor", id + erp)));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            // 12 + 2 from the first line plus 30 + 0 from the second gives 44.
            Assert.Equal(44m, Convert.ToDecimal(Sql("SELECT SUM(SaleQuantity + FreeQuantity) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            // Read day first, "09/01" is the ninth day of the first month, not the first of the
            // ninth.
            Assert.Equal(new DateTime(2025, 1, 9), Convert.ToDateTime(Sql("SELECT MAX(VoucherDate) FROM UnlinkedSales WHERE DistributorId = @p0 AND CustomerCode = 'CUST000002'", id)));
            // TransferCode is set to today's date as dd-MM-yyyy, so the check uses DateTime.Today.
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), Sql("SELECT TransferCode FROM DistributorMaster WHERE Id = @p0", id));
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(Path.Combine(Browser.SiteFolder(), "OldBackup", "SND_" + erp + "_SALE.txt")));
        }
    }

    [Fact]
    public async Task ImportOneDistributorRefusesAFileWithABadDate()
    {
        // Month 13 cannot be parsed under dd/MM/yyyy.
        var (browser, id, erp, name, file) = await Prepare("\"INV0000003\",\"31/13/2025\",\"CUST000001\",\"ITEM000001\",\"5\",\"0\"");
        using (browser)
        {
            string html = await browser.Post("btnImport", ("ddlDistributor", id + erp));
            Assert.Contains("Error while Importing Data For " + name + ".", html);
            Assert.Contains("Error While calculating date", html);
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0", id)));
            // On failure the file stays in Inspected and no rows are kept.
            Assert.True(File.Exists(file));
        }
    }
}
