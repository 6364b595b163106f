/*
 * Tests the closing stock import screen, both for one distributor and for all waiting files,
 * against real files under Browser.SiteFolder() and rows in ClosingStock. Each test creates a
 * distributor with an ERP code; where posting is checked, it also adds an area mapped to the
 * admin, file type settings with date format dd/MMM/yyyy, and an item link for SOAP1 only. Files
 * are found by the distributor id without leading zeros, and the finally blocks delete files and
 * rows whether or not the assertions passed. The last test raises the IMPORTINGPROCESS flag in
 * Settings and puts it back to '0' in finally.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 286: Import One Distributor Closing Stock (Imports 4800). A distributor's closing stock file waits in the
// CLOSINGFILEPATH setting's folder (site/ClosingStock, SND_<ERPCode>_CLOSINGSTOCK.csv), which lists the distributor; its
// received closing stock file (CL_<DistributorId>_<yyyyMMdd>_<hash>.txt in site/Receive, in the CSV layout that Import All
// splits a waiting file into: code, date dd/MMM/yyyy, stock, in transit, trucks waiting, inter depot transfer, each in
// quotes) is imported through 216's AltaTec import and posted to ClosingStock.
public class Part286dTests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// The value stays below int.MaxValue, so int.Parse(id) always fits and drops the zeros for
    /// file names: 000000001234567 gives 1234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Returns the statement's result, read as the single value of a SELECT.
    /// </summary>
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task ImportPostsTheDistributorsReceivedClosingStock()
    {
        // erp is a letter and the last seven digits, while the tag keeps eight.
        string id = NewId(), area = NewId(), item = NewId(), erp = "K" + id.Substring(8), tag = "P286D " + id.Substring(7);
        // The area is its own parent; mapping it to Admin is expected to put the distributor among
        // the screen's choices.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, tag + " Area", Admin);
        // IsDifferentialImport 1 and FileType 3 are passed as they stand, and only SOAP1 gets an
        // item link.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive, AreaId) VALUES (@p0, @p1, @p2, 1, @p3); INSERT INTO DistributorMaster (Id) VALUES (@p0);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileType, DateFormat) VALUES (@p0, 1, 3, 'dd/MMM/yyyy');" +
            "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'SOAP1', 'Soap', @p4)", id, tag, erp, area, item);
        string waiting = Path.Combine(Browser.SiteFolder(), "ClosingStock", "SND_" + erp + "_CLOSINGSTOCK.csv");
        // The name carries the unpadded id, the stock date and a GUID without dashes.
        string name = "CL_" + int.Parse(id) + "_20250105_" + Guid.NewGuid().ToString("N") + ".txt";
        string received = Path.Combine(Browser.SiteFolder(), "Receive", name);
        // The waiting file holds only SOAP1 while the received one adds OIL7, so a posted OIL7 row
        // can only come from the received file.
        File.WriteAllText(waiting, "\"SOAP1\",\"05/Jan/2025\",\"25\",\"0\",\"0\",\"0\"\r\n");
        File.WriteAllLines(received, new[] { "\"SOAP1\",\"05/Jan/2025\",\"25\",\"0\",\"0\",\"0\"", "\"OIL7\",\"05/Jan/2025\",\"40\",\"0\",\"0\",\"0\"" });
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4800.000", "ImportOneDistributorClosingStock.aspx");
            // Option values join id and ERP code, so the post below sends id + erp.
            Assert.Contains($"<option value=\"{id}{erp}\">{tag}({erp})</option>", browser.Html);
            Assert.Contains("<td>" + erp + "</td>", browser.Html);
            Assert.Contains("Import Successful", await browser.Post("btnImport", ("ddlDistributor", id + erp)));
            Assert.Equal(25m, Convert.ToDecimal(Sql("SELECT ClosingStock FROM ClosingStock WHERE DistributorId = @p0 AND ItemCode = 'SOAP1' AND ItemId = @p1 AND ClosingAsOnDate = '2025-01-05'", id, item)));
            // OIL7 has no item link, so it is posted with a null ItemId and, as the next check
            // expects, leaves no unlinked row.
            Assert.Equal(40m, Convert.ToDecimal(Sql("SELECT ClosingStock FROM ClosingStock WHERE DistributorId = @p0 AND ItemCode = 'OIL7' AND ItemId IS NULL AND ClosingAsOnDate = '2025-01-05'", id)));
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UnlinkedClosingStock WHERE DistributorId = @p0", id)));
            // After the import, the received file is moved into Import/BACKUPTXTPATH under the
            // same name.
            Assert.False(File.Exists(received));
            Assert.True(File.Exists(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name)));
        }
        finally
        {
            // File.Delete raises no error for a file that is not there, so these lines run whether
            // or not the import moved it.
            File.Delete(waiting);
            File.Delete(received);
            File.Delete(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH", name));
            Sql("DELETE FROM ClosingStock WHERE DistributorId = @p0; DELETE FROM UnlinkedClosingStock WHERE DistributorId = @p0; DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0;" +
                "DELETE FROM ItemLink WHERE DistributorId = @p0; DELETE FROM UserAreaMapping WHERE UserId = @p1 AND UserAreaId = @p2", id, Admin, area);
        }
    }

    // Import All: a distributor's closing stock file waiting in site/ClosingStock (SND_<ERPCode>_CLOSINGSTOCK.csv, quoted
    // code, date dd/MMM/yyyy, stock …) is checked against the CLOSINGSTOCK columns of web/IFITool/SND_Settings.xml, split into
    // a received file (CL_<id>_<today>_<hash>.TXT in site/Receive), backed up, imported and posted to ClosingStock.
    [Fact]
    public async Task ImportAllPostsAWaitingClosingStockFile()
    {
        string id = NewId(), area = NewId(), item = NewId(), erp = "A" + id.Substring(8), tag = "P286D " + id.Substring(7);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, tag + " Area", Admin);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive, AreaId) VALUES (@p0, @p1, @p2, 1, @p3); INSERT INTO DistributorMaster (Id) VALUES (@p0);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, FileType, DateFormat) VALUES (@p0, 1, 3, 'dd/MMM/yyyy');" +
            "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'SOAP1', 'Soap', @p4)", id, tag, erp, area, item);
        // The backup folder is named by today's date as ddMMMyyyy under ClosingStock/BACKUP.
        string closing = Path.Combine(Browser.SiteFolder(), "ClosingStock"), backup = Path.Combine(closing, "BACKUP", DateTime.Now.ToString("ddMMMyyyy"));
        // split matches every received file of this distributor, whatever its date and hash.
        string waiting = Path.Combine(closing, "SND_" + erp + "_CLOSINGSTOCK.csv"), split = "CL_" + int.Parse(id) + "_*";
        // 40.5 checks that fractional stock survives the split and the posting.
        File.WriteAllText(waiting, "\"SOAP1\",\"05/Jan/2025\",\"25\",\"0\",\"0\",\"0\"\r\n\"OIL7\",\"05/Jan/2025\",\"40.5\",\"0\",\"0\",\"0\"\r\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4800.000", "ImportOneDistributorClosingStock.aspx");
            Assert.Contains("<td>" + erp + "</td>", browser.Html);
            Assert.Contains("Import Successful", await browser.Post("btnImportAll"));
            Assert.Equal(25m, Convert.ToDecimal(Sql("SELECT ClosingStock FROM ClosingStock WHERE DistributorId = @p0 AND ItemCode = 'SOAP1' AND ItemId = @p1 AND ClosingAsOnDate = '2025-01-05'", id, item)));
            Assert.Equal(40.5m, Convert.ToDecimal(Sql("SELECT ClosingStock FROM ClosingStock WHERE DistributorId = @p0 AND ItemCode = 'OIL7' AND ItemId IS NULL AND ClosingAsOnDate = '2025-01-05'", id)));
            Assert.False(File.Exists(waiting));
            // The waiting file should be backed up once, its split file should be gone from
            // Receive, and that split file should be found once in BACKUPTXTPATH.
            Assert.Single(Directory.GetFiles(backup, "SND_" + erp + "_CLOSINGSTOCK_*.txt"));
            Assert.Empty(Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Receive"), split));
            Assert.Single(Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Import", "BACKUPTXTPATH"), split));
        }
        finally
        {
            File.Delete(waiting);
            // The dated backup folder may not exist if the import stopped early, hence the check
            // before listing it.
            foreach (var f in Directory.Exists(backup) ? Directory.GetFiles(backup, "SND_" + erp + "_*") : new string[0]) File.Delete(f);
            foreach (var dir in new[] { "Receive", Path.Combine("Import", "BACKUPTXTPATH") })
                foreach (var f in Directory.GetFiles(Path.Combine(Browser.SiteFolder(), dir), split)) File.Delete(f);
            Sql("DELETE FROM ClosingStock WHERE DistributorId = @p0; DELETE FROM UnlinkedClosingStock WHERE DistributorId = @p0; DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0;" +
                "DELETE FROM ItemLink WHERE DistributorId = @p0; DELETE FROM UserAreaMapping WHERE UserId = @p1 AND UserAreaId = @p2", id, Admin, area);
        }
    }

    // Import All: a waiting file with a line of seven fields amid its rows is not valid: it stays waiting, and none of it is posted.
    [Fact]
    public async Task ImportAllLeavesAFileWithABadLineWaiting()
    {
        string id = NewId(), erp = "B" + id.Substring(8);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1)", id, "P286D " + erp, erp);
        string closing = Path.Combine(Browser.SiteFolder(), "ClosingStock"), backup = Path.Combine(closing, "BACKUP", DateTime.Now.ToString("ddMMMyyyy"));
        string waiting = Path.Combine(closing, "SND_" + erp + "_CLOSINGSTOCK.csv"), split = "CL_" + int.Parse(id) + "_*";
        // The middle line has seven fields, one more than the six of the layout.
        File.WriteAllText(waiting, "\"SOAP1\",\"05/Jan/2025\",\"25\",\"0\",\"0\",\"0\"\r\n\"SOAP2\",\"05/Jan/2025\",\"30\",\"0\",\"0\",\"0\",\"9\"\r\n\"OIL7\",\"05/Jan/2025\",\"40\",\"0\",\"0\",\"0\"\r\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4800.000", "ImportOneDistributorClosingStock.aspx");
            Assert.Contains("Files Not Valid: " + erp, await browser.Post("btnImportAll"));
            Assert.True(File.Exists(waiting));
            // The first and last lines are valid, yet nothing is posted, so the file is judged
            // whole before any row goes in.
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ClosingStock WHERE DistributorId = @p0", id)));
        }
        finally
        {
            File.Delete(waiting);
            foreach (var f in Directory.Exists(backup) ? Directory.GetFiles(backup, "SND_" + erp + "_*") : new string[0]) File.Delete(f);
            foreach (var dir in new[] { "Receive", Path.Combine("Import", "BACKUPTXTPATH") })
                foreach (var f in Directory.GetFiles(Path.Combine(Browser.SiteFolder(), dir), split)) File.Delete(f);
            Sql("DELETE FROM ClosingStock WHERE DistributorId = @p0; DELETE FROM SPLITFILEINFO WHERE DISTRIBUTOR = @p0", id);
        }
    }

    // The menu leads elsewhere while the busy flag is up, so the flag goes up after the page has opened.
    [Fact]
    public async Task NoImportWhileAnotherImportRuns()
    {
        using var browser = await Browser.AdminOnScreen("30.000", "4800.000", "ImportOneDistributorClosingStock.aspx");
        Sql("UPDATE Settings SET Name = '1' WHERE Id = 'IMPORTINGPROCESS'");
        try
        {
            // Takes the first option's value, whatever it is, since the busy flag is expected to
            // refuse the import regardless of the choice.
            string prompt = Regex.Match(browser.Html, "<option[^>]*value=\"([^\"]*)\"").Groups[1].Value;
            string page = await browser.Post("btnImport", ("ddlDistributor", prompt));
            Assert.Contains("Importing Running, Can not import files now", page);
            Assert.DoesNotContain("Import Successful", page);
        }
        finally
        {
            // Lowers the flag even when an assertion fails, because a raised flag refuses imports,
            // as this test shows.
            Sql("UPDATE Settings SET Name = '0' WHERE Id = 'IMPORTINGPROCESS'");
        }
    }
}
