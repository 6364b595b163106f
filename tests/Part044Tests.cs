using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 044: Distributor Data Importing Status (Reports), the files the file inspection tool read into IMP00_Sales for
// importing, one row a file (its log id), and a file's history as an Excel sheet. No page in the build makes
// distributors, their links or the tool's lines, so the test writes its own to the database stand-in: two
// distributors of two branches in an area of the admin's, a file of each read today.
public class Part044Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> OpenFromMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DistributorDataImportingStatus.aspx')", await browser.Post("Btn-1440.000"));
        await browser.Open("DistributorDataImportingStatus.aspx");
        return browser;
    }

    [Fact]
    public async Task ListsTheBranchsFilesWithTheirUnlinkedLinesAndOpensAFilesHistory()
    {
        string area = NewId(), dist = NewId(), other = NewId(), branch = NewId(), otherBranch = NewId(), log = NewId(), otherLog = NewId();
        var tag = "P044 " + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        foreach (var (d, b) in new[] { (dist, branch), (other, otherBranch) })
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive, BranchId, Branch) VALUES (@p0, @p1, @p0, @p2, 1, @p3, @p4)",
                d, tag + " Dist " + d, area, b, tag + " Branch " + b);
        // The distributor has linked customer C1 and item I1, not item I2.
        Sql("INSERT INTO CustomerLink (DistributorId, Code, TargetId) VALUES (@p0, 'C1', @p1)", dist, NewId());
        Sql("INSERT INTO ItemLink (DistributorId, Code, TargetId) VALUES (@p0, 'I1', @p1)", dist, NewId());
        foreach (var (d, l, invoice, item) in new[] { (dist, log, "INV-A1", "I1"), (dist, log, "INV-A2", "I2"), (other, otherLog, "INV-B1", "I1") })
            Sql("INSERT INTO IMP00_Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, Status, LogId, LogDate) VALUES (@p0, @p1, GETDATE(), 'C1', @p2, 5, 0, 1, @p3, GETDATE())",
                d, invoice, item, l);

        using var browser = await OpenFromMenu();
        Assert.Contains($"<option value=\"{branch}\">{tag} Branch {branch}</option>", browser.Html);

        // Today's files waiting for import, of the first branch: the distributor's one file, two lines, one unlinked.
        var page = await browser.Post("generateButton", ("ddlBranch", branch));
        var row = Regex.Match(page, "<tr>(?:(?!</tr>).)*" + Regex.Escape("logId=" + log) + ".*?</tr>", RegexOptions.Singleline).Value;
        Assert.Matches("<td style=\"background-color:Red;\"><a href=\"DistributorDataImportingStatus.aspx\\?logId=" + log + "\">" + log + "</a></td>", row);
        Assert.Matches("<td>" + Regex.Escape(tag + " Dist " + dist) + "</td>(?:(?!</tr>).)*<td>2</td>(?:(?!</tr>).)*<td>1</td><td>1</td>", row);
        Assert.DoesNotContain(otherLog, page);

        // Export To Excel: the same rows in a sheet that the page opens.
        page = await browser.Post("btnExcel");
        var sheet = Encoding.UTF8.GetString(await browser.Download(Uri.EscapeDataString(Regex.Match(page, "window.open\\('([^']*)'").Groups[1].Value)));
        Assert.Matches("<TD>1</TD><TD>" + log + "</TD><TD>" + Regex.Escape(tag + " Dist " + dist) + "</TD>", sheet);

        // The file's link: its lines written to a sheet that the page opens.
        page = await browser.Open("DistributorDataImportingStatus.aspx?logId=" + log);
        var file = Regex.Match(page, "window.open\\('([^']*)'").Groups[1].Value;
        Assert.Contains("DistributorImportingHistoryforLogId " + log, file);
        sheet = Encoding.UTF8.GetString(await browser.Download(Uri.EscapeDataString(file)));
        Assert.Contains("Distributor Importing History for Log Id : " + log, sheet);
        Assert.Matches("<TD>INV-A1</TD>(?:(?!</TR>).)*<TD>I1</TD>(?:(?!</TR>).)*<TD>Yes</TD><TD>Yes</TD><TD>Waiting</TD>", sheet);
        Assert.Matches("<TD>INV-A2</TD>(?:(?!</TR>).)*<TD>I2</TD>(?:(?!</TR>).)*<TD>Yes</TD><TD>No</TD><TD>Waiting</TD>", sheet);
        Assert.DoesNotContain("INV-B1", sheet);
    }

    // A search that finds a file, then one that finds none: the export of the first search's rows is no longer offered.
    [Fact]
    public async Task ASearchFindingNothingTurnsOffTheEarlierSearchsExport()
    {
        string area = NewId(), dist = NewId(), branch = NewId(), log = NewId();
        var tag = "P044 " + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive, BranchId, Branch) VALUES (@p0, @p1, @p0, @p2, 1, @p3, @p4)",
            dist, tag + " Dist " + dist, area, branch, tag + " Branch " + branch);
        Sql("INSERT INTO IMP00_Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, Status, LogId, LogDate) VALUES (@p0, 'INV-E1', GETDATE(), 'C1', 'I1', 5, 0, 1, @p1, GETDATE())",
            dist, log);
        using var browser = await OpenFromMenu();
        var page = await browser.Post("generateButton", ("ddlBranch", branch));
        Assert.Contains("logId=" + log, page);
        Assert.DoesNotContain("disabled", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);
        page = await browser.Post("generateButton", ("ddlBranch", branch), ("txtFrom", "01-Jan-1990"), ("txtTo", "02-Jan-1990"));
        Assert.Contains("No Record Found", page);
        Assert.Contains("disabled", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);
    }

    [Fact]
    public async Task SaysNoRecordFoundForDatesWithNoFileRead()
    {
        using var browser = await OpenFromMenu();
        var page = await browser.Post("generateButton", ("txtFrom", "01-Jan-1990"), ("txtTo", "02-Jan-1990"));
        Assert.Contains("No Record Found", page);
    }
}
