using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 312, Distributor Database Compare Report (Reports 4731): a chosen distributor's backed-up sales file
// (WholeFileBackupPath, COMPANYALIAS_<ERPCode>_SALE.txt) against the rows the database holds for its dates
// (prDBDayWiseFile): its lines, dates and the difference shown, and exported as CSV through the link the page gives;
// a distributor without backed-up files is reported as not found.
public class Part312Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static string Site()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "site", "web.config"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "site");
    }

    static string AddDistributor(string area, string tag, string erp)
    {
        string dealer = Id15();
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p1, @p2, @p3, @p0, 1);" +
            " INSERT INTO DistributorFileTypeSettings (DistributorId, DateFormat) VALUES (@p1, 'dd/MM/yyyy')", area, dealer, "312 Dealer " + tag, erp);
        return dealer;
    }

    [Fact]
    public async Task BackedUpSalesFileIsComparedWithTheDatabase()
    {
        string area = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E" + tag;
        string dealer = AddDistributor(area, tag, erp);
        // Three lines from 05 to 07 Jan 2032 in the file; two of them in Sales, one unlinked, and one outside the dates.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@p0, 'V1', '2032-01-05', 10), (@p0, 'V2', '2032-01-06', 5), (@p0, 'V9', '2032-02-01', 1);" +
            " INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@p0, 'V3', '2032-01-07', 2)", dealer);
        string file = Path.Combine(Site(), "WholeFileBackup", "SND_" + erp + "_SALE.txt");
        File.WriteAllText(file, "\"V1\",\"05/01/2032\",\"VEN\",\"P1\",\"10\",\"0\",\"C1\",\"05/01/2032\",\"1\",\"12.5\"\n" +
            "\"V2\",\"06/01/2032\",\"VEN\",\"P1\",\"5\",\"0\",\"C2\",\"06/01/2032\",\"1\",\"12.5\"\n" +
            "\"V3\",\"07/01/2032\",\"VEN\",\"P2\",\"2\",\"0\",\"C3\",\"07/01/2032\",\"1\",\"12.5\"\n" +
            "\"V4\",\"07/01/2032\",\"VEN\",\"P2\",\"4\",\"0\",\"C4\",\"07/01/2032\",\"1\",\"12.5\"\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4731.000", "DistributorDatabaseCompareReport.aspx");
            Assert.Contains($"<option value=\"{erp}\">312 Dealer {tag}</option>", browser.Html);
            var page = await browser.PostSelected("btnGenerate", "lstDistributor", erp);
            var rows = Regex.Replace(Regex.Replace(page, "<a [^>]*>(-?\\d+)</a>", "$1"), "<[^>]*>", "|");
            rows = Regex.Replace(rows, "(\\|\\s*)+", "|");
            // File: 4 lines, 05 to 07 Jan; database: 2 sales, 1 unlinked in those dates, 3 rows, so a difference of -1 (-25 %).
            Assert.Contains($"|{dealer}|312 Dealer {tag}|{erp}|SALE|", rows);
            Assert.Contains("|05/Jan/2032|07/Jan/2032|4|05/Jan/2032|07/Jan/2032|2|1|0|0|0|3|-1|-25.000|", rows);
            var csv = await browser.Post("btnExcel", ("cmbFormat", "CSV"));
            var link = Regex.Match(csv, "window.open\\('([^']+\\.csv)'").Groups[1].Value;
            Assert.NotEqual("", link);
            var text = System.Text.Encoding.UTF8.GetString(await browser.Download(link));
            Assert.Contains("Distributor Database File Compare Report", text);
            Assert.Contains($"\"{dealer}\",\"312 Dealer {tag}\",\"{erp}\",\"SALE\"", text);
        }
        finally
        {
            File.Delete(file);
            Sql("DELETE FROM UserAreaMapping WHERE UserId = '000000000000001' AND UserAreaId = @p0", area);
        }
    }

    [Fact]
    public async Task DistributorWithoutFilesIsReportedNotFound()
    {
        string area = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E" + tag;
        AddDistributor(area, tag, erp);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4731.000", "DistributorDatabaseCompareReport.aspx");
            Assert.Contains("Not Found.", await browser.PostSelected("btnGenerate", "lstDistributor", erp));
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = '000000000000001' AND UserAreaId = @p0", area);
        }
    }

    // A user without the right to the screen who posts its form (as the admin's page had it, the report on it) back is
    // sent to the menu, and the Export does not run for him: no export file of his is written.
    [Fact]
    public async Task AUserWithoutTheRightGetsNoExport()
    {
        string area = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E" + tag, login = "u312" + tag;
        AddDistributor(area, tag, erp);
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 2, 1, 0)", Id15(), login);
        string file = Path.Combine(Site(), "WholeFileBackup", "SND_" + erp + "_SALE.txt");
        File.WriteAllText(file, "\"V1\",\"05/01/2032\",\"VEN\",\"P1\",\"10\",\"0\",\"C1\",\"05/01/2032\",\"1\",\"12.5\"\n");
        try
        {
            using var admin = await Browser.AdminOnScreen("35.000", "4731.000", "DistributorDatabaseCompareReport.aspx");
            Assert.Contains("name=\"btnExcel\"", await admin.PostSelected("btnGenerate", "lstDistributor", erp));
            using var other = new Browser();
            await other.Open("Login.aspx");
            await other.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
            other.Back(admin.Url, admin.Html);
            await other.Post("btnExcel", ("cmbFormat", "CSV"));
            Assert.EndsWith("/Menu.aspx", other.Url.AbsolutePath);
            Assert.Empty(Directory.GetFiles(Site(), login + "_DistributorDatabaseFileCompareReport_*"));
        }
        finally
        {
            File.Delete(file);
            Sql("DELETE FROM UserAreaMapping WHERE UserId = '000000000000001' AND UserAreaId = @p0", area);
        }
    }
}
