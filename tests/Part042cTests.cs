using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 042 (rest): Field Activity (Masters, 1425, its export rights 1426-1427), Weekly Plan Excel (Imports, 1428) and
// the Import Post Process (Imports, 1429). No page in the build makes field activities, executives' items, queued
// favourite reports or dashboard rows: the tests write their own to the database stand-in.
public class Part042cTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> OpenFromMenu(string group, string tile, string page)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{page}')", await browser.Post("Btn-" + tile));
        await browser.Open(page);
        return browser;
    }

    [Fact]
    public async Task FieldActivitySearchFindsByNameAndExportsIt()
    {
        string id = NewId(), name = "P042c Visit " + id.Substring(9);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'FIELDACTIVITY', @p1, @p2, '')", id, name, "FA" + id.Substring(9));
        using var browser = await OpenFromMenu("10.000", "1425.000", "FieldActivity.aspx");
        var page = await browser.Post("btSearch", ("txtBrandName", name));
        Assert.Contains("<td>" + name + "</td>", page);
        var file = Regex.Match(await browser.Post("Export"), @"window\.open\('([^']*)'").Groups[1].Value;
        Assert.Contains(name, Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task WeeklyPlanExcelWritesTheExecutivesBrands()
    {
        string exec = NewId(), customer = NewId(), division = NewId(), brand = NewId(), tag = "P042c " + exec.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p0, 2, 1)", exec, tag + " Exec");
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", exec);
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, exec);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias, BrandSequence, BrandAliasSequence, DivisionId) VALUES (@p0, @p1, @p2, @p3, @p4, 1, '1', @p5)",
            NewId(), tag + " Cola 1L", brand, tag + " Cola", tag + " CL", division);
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        Assert.Contains($"value=\"{exec}\">{tag} Exec</option>", browser.Html);
        var sheet = Browser.SheetText(await browser.PostForFile("btnCreateBrandExcel", ("ddlExecutive", exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3")));
        Assert.Contains(tag + " Cola", sheet);
        Assert.Contains(brand, sheet);
    }

    // A workbook of one sheet of that name (Part100aTests' workbook, its sheet renamed).
    static byte[] Sheet(string name, params string[][] rows)
    {
        var stream = new MemoryStream();
        stream.Write(Part100aTests.Workbook(rows));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/workbook.xml");
            string xml;
            using (var r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
            entry.Delete();
            using var w = new StreamWriter(zip.CreateEntry("xl/workbook.xml").Open());
            w.Write(xml.Replace("name=\"Exception\"", $"name=\"{name}\""));
        }
        return stream.ToArray();
    }

    // The brand sheet filled in, in its template's layout: the executive's four weeks of each brand for the month.
    [Fact]
    public async Task WeeklyPlanExcelImportsTheBrandsWeeks()
    {
        string exec = NewId(), brand = NewId(), tag = "P042c " + exec.Substring(9);
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        var sheet = Sheet("WeeklyPlan", new[] { "" }, new[] { exec, "Executive", tag + " Exec" }, new[] { "3", "MonthYear", "Mar-2024" }, new[] { "" },
            new[] { "BRANDId", "BRAND", "WEEK 1", "WEEK 2", "WEEK 3", "WEEK 4" }, new[] { brand, tag + " Cola", "10", "20", "30", "40" });
        Assert.Contains("File imported successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "Brand_WeeklyPlanExcel_" + exec + ".xls", sheet)));
        Assert.Equal("10,20,30,40", Run("SELECT CAST(Week1 AS varchar) + ',' + CAST(Week2 AS varchar) + ',' + CAST(Week3 AS varchar) + ',' + CAST(Week4 AS varchar) FROM BrandMonthWeekProjection WHERE UserId = @p0 AND BrandId = @p1 AND Year = 2024 AND Month = 3", exec, brand));
    }

    [Fact]
    public async Task PostProcessRunsQueuedReportsAndDrawsDashboards()
    {
        string queued = NewId(), user = NewId(), name = "P042c Row " + queued.Substring(9), file = "P042c_" + queued + ".xls";
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'FIELDACTIVITY', @p1, @p1, '')", queued, name);
        Run("INSERT INTO PostFavouriteReportMaster (Id, cdate, script, format, Executed, Outputfilename) VALUES (@p0, getdate(), @p1, 'Excel', 0, @p2)",
            queued, "select Name from SubGroupMaster where Id = '" + queued + "'", file);
        Run("INSERT INTO Dashboard (UserId, ReportId, SerialNo, Data, Value, Remark) VALUES (@p0, '1', 0, 'Bar', 0, ''), (@p0, '1', 1, 'P042c Sales', 0, ''), (@p0, '1', 2, 'North', 40, ''), (@p0, '1', 3, 'South', 25, '')", user);
        using var browser = await OpenFromMenu("30.000", "1429.000", "ImportPostProcess.aspx");
        Assert.Contains("Import Post Process completed.", await browser.Post("btnPostProcess"));
        Assert.Equal(true, Run("SELECT Executed FROM PostFavouriteReportMaster WHERE Id = @p0", queued));
        Assert.Contains(name, Encoding.UTF8.GetString(await browser.Download("Reports/" + file)));
        Assert.Equal("GIF8", Encoding.ASCII.GetString(await browser.Download("DASHBOARD/" + user + "-1.gif"), 0, 4));
    }
}
