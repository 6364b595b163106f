/*
 * Tests the unlinked dump report page. Rows are written directly to SQL Server through Sql, and
 * the page is opened from its menu tile. Search, paging, reset, export and the date check are then
 * posted, and their HTML or CSV is checked. Each test builds its distributor, area and voucher ids
 * from random numbers, and its checks look only for its own tagged vouchers.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 027: Unlinked Dump Reports (Reports), a distributor's unlinked sales or purchases between two dates, shown
// and exported. No page in the build makes distributors or unlinked rows, so the test writes its own to the
// database stand-in: a distributor in an area of the admin's and its unlinked sales.
public class Part027Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static async Task<Browser> OpenReport()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DumpUnlinkedReports.aspx')", await browser.Post("Btn-1270.000"));
        await browser.Open("DumpUnlinkedReports.aspx");
        return browser;
    }

    [Fact]
    public async Task ShowsTheDistributorsUnlinkedSalesBetweenTheDatesAndExportsThem()
    {
        string area = NewId(), dist = NewId(), other = NewId();
        // The area id has 15 characters, so Substring(7) keeps its last eight as the tag.
        var tag = "P027" + area.Substring(7);
        // Maps the area to the admin; the area's parent list is then the area itself followed by a
        // comma.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        foreach (var id in new[] { dist, other })
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", id, tag + " Dist " + id, "E" + id.Substring(5), area);
        // Only IN belongs to the chosen distributor inside the searched month; BEFORE falls before
        // the From Date and OTHER belongs to the second distributor, so both must stay out.
        foreach (var (d, vno, date) in new[] { (dist, "IN", "2024-03-10"), (dist, "BEFORE", "2024-02-28"), (other, "OTHER", "2024-03-10") })
            Sql("INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, 'C1', @p3, 12, 0)", d, tag + vno, DateTime.Parse(date), tag + "ITEM");

        using var browser = await OpenReport();
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist {dist}</option>", browser.Html);

        // Choosing the distributor shows its ERP code, which the search then finds it by.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", dist), ("rblDumpReport", "1"));
        Assert.Contains($"value=\"E{dist.Substring(5)}\"", page);
        page = await browser.Post("btSearch", ("ddlDistributor", dist), ("rblDumpReport", "1"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        Assert.Contains($"<td>{tag}IN</td>", page);
        Assert.DoesNotContain($"{tag}BEFORE", page);
        Assert.DoesNotContain($"{tag}OTHER", page);

        // cmbFormat CSV makes the export a .csv file whose name ends in _UnlinkedSalesDumpReport_
        // followed by letters or digits.
        page = await browser.Post("btnExcel", ("ddlDistributor", dist), ("rblDumpReport", "1"), ("cmbFormat", "CSV"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        var file = Regex.Match(page, @"window\.open\('([^']*)'").Groups[1].Value;
        Assert.Matches("_UnlinkedSalesDumpReport_[0-9A-Za-z]+\\.csv$", file);
        var csv = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.StartsWith("UnlinkedSales Dump Report", csv);
        Assert.Contains("DistributorId,VoucherNumber,VoucherDate,CustomerCode,ItemCode,SaleQuantity,FreeQuantity", csv);
        // The CSV quotes its fields, so the distributor id and the voucher appear in double
        // quotes.
        Assert.Contains($"\"{dist}\",\"{tag}IN\",", csv);
        Assert.DoesNotContain($"{tag}BEFORE", csv);
    }

    [Fact]
    public async Task ResetLeavesNoPageLinkToAReportItCleared()
    {
        var tag = "P027R" + NewId().Substring(9);
        // 21 rows on one day give the search enough results for a further page, which the NEXT
        // post below relies on.
        for (int i = 0; i < 21; i++)
            Sql("INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, 'C1', 'I1', 1, 0)", NewId(), tag + i, new DateTime(2011, 5, 2));

        using var browser = await OpenReport();
        // "All Distributor" covers every distributor, so the rows of all 21 random distributors
        // are found.
        await browser.Post("btSearch", ("ddlDistributor", "All Distributor"), ("rblDumpReport", "1"), ("txtFromDate", "02-May-2011"), ("txtToDate", "02-May-2011"));
        // Paging is a postback with dgCenterNav as __EVENTTARGET and NEXT as its argument; the
        // reply must still show the navigation.
        Assert.Contains("dgCenterNav", await browser.Post("none", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "NEXT"), ("rblDumpReport", "1")));
        // A page link left after Reset would page through no report and fail.
        Assert.DoesNotContain("dgCenterNav", await browser.Post("btReset", ("rblDumpReport", "1")));
    }

    [Fact]
    public async Task FromDateAfterToDateIsRefused()
    {
        using var browser = await OpenReport();
        // A From Date later than the To Date gets the page's message.
        var page = await browser.Post("btSearch", ("ddlDistributor", "All Distributor"), ("rblDumpReport", "1"), ("txtFromDate", "31-Mar-2024"), ("txtToDate", "01-Mar-2024"));
        Assert.Contains("From Date Must be less than To Date.", page);
    }
}
