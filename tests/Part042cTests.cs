/*
 * Exercises the admin pages for Field Activity, Weekly Plan Excel and Import Post Process: each
 * test first writes the rows it needs through Db.Positional, then drives the page through a
 * Browser opened on its menu tile, then checks the HTML, a downloaded file or the rows written
 * back. Every test builds its own rows from fresh NewId values, and the names it searches for
 * carry the id's last digits. The two Weekly Plan import tests fetch the sheet the page generates,
 * type numbers into it with FillIn and upload it again, so generation and import are checked
 * together.
 */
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

    /// <summary>
    /// A random 7- to 10-digit number left-padded with zeros to 15 characters, e.g. 1234567 gives
    /// "000000001234567"; Substring(9) then takes its last six digits, "234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Group and tile are menu codes, e.g. "10.000" and "1425.000"; AdminOnScreen returns a browser
    /// already on the page.
    /// </summary>
    static Task<Browser> OpenFromMenu(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    [Fact]
    public async Task FieldActivitySearchFindsByNameAndExportsIt()
    {
        string id = NewId(), name = "P042c Visit " + id.Substring(9);
        // The row goes in group 'FIELDACTIVITY', which is what the Field Activity page is expected
        // to search, with an alias of "FA" plus the same six digits.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'FIELDACTIVITY', @p1, @p2, '')", id, name, "FA" + id.Substring(9));
        using var browser = await OpenFromMenu("10.000", "1425.000", "FieldActivity.aspx");
        var page = await browser.Post("btSearch", ("txtBrandName", name));
        Assert.Contains("<td>" + name + "</td>", page);
        // Export answers with a window.open('…') script, and the regex captures the path between
        // its quotes; that file is downloaded and must hold the name as UTF-8 text.
        var file = Regex.Match(await browser.Post("Export"), @"window\.open\('([^']*)'").Groups[1].Value;
        Assert.Contains(name, Encoding.UTF8.GetString(await browser.Download(file)));
    }

    // An executive under admin with a customer in a division, and a brand (one item) of that division.
    static (string Exec, string Brand, string Tag, string Customer) ExecutiveWithBrand()
    {
        // The user is type 2 with Login equal to his Id, and he is placed under the admin id
        // 000000000000001 so the admin's dropdowns list him; the customer and the item share the
        // division, which ties the brand to the executive.
        string exec = NewId(), customer = NewId(), division = NewId(), brand = NewId(), tag = "P042c " + exec.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p0, 2, 1)", exec, tag + " Exec");
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", exec);
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, exec);
        Run("INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'Hill', 'FL', '77')", customer, tag + " Store");
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias, BrandSequence, BrandAliasSequence, DivisionId) VALUES (@p0, @p1, @p2, @p3, @p4, 1, '1', @p5)",
            NewId(), tag + " Cola 1L", brand, tag + " Cola", tag + " CL", division);
        return (exec, brand, tag, customer);
    }

    [Fact]
    public async Task WeeklyPlanExcelWritesTheExecutivesBrands()
    {
        var (exec, brand, tag, _) = ExecutiveWithBrand();
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        // The option's text is the UserMaster name, the tag plus " Exec", and its value is the
        // executive's id.
        Assert.Contains($"value=\"{exec}\">{tag} Exec</option>", browser.Html);
        // PostForFile returns the generated workbook's bytes, and SheetText renders them as text
        // for searching; year 2024 and month 3 are the same choices the import tests use.
        var sheet = Browser.SheetText(await browser.PostForFile("btnCreateBrandExcel", ("ddlExecutive", exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3")));
        Assert.Contains(tag + " Cola", sheet);
        Assert.Contains(brand, sheet);
    }

    // A workbook's first sheet with numbers typed into cells of one of its rows, as a user fills in a template.
    static byte[] FillIn(byte[] book, int row, params (string Cell, int Value)[] cells)
    {
        // The archive is opened with leaveOpen true so the MemoryStream outlives it; the archive
        // writes its edits into the stream only on disposal, which is why ToArray comes after the
        // using block.
        var stream = new MemoryStream();
        stream.Write(book);
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
            // The old sheet entry is deleted and a new entry of the same name takes the edited
            // XML.
            entry.Delete();
            // Each cell becomes an untyped numeric cell, e.g. ("C6", 10) gives <c
            // r="C6"><v>10</v></c>.
            var typed = string.Concat(Array.ConvertAll(cells, c => $"<c r=\"{c.Cell}\"><v>{c.Value}</v></c>"));
            using var w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            // The closing quote in the pattern keeps row 6 from matching r="60"; because '.'
            // excludes newlines, the row must sit on one line, and when no row matches the XML is
            // written back unchanged.
            w.Write(Regex.Replace(xml, $"(<row r=\"{row}\"[^>]*>.*?)</row>", m => m.Groups[1].Value + typed + "</row>"));
        }
        return stream.ToArray();
    }

    // The brand sheet as the page hands it out, its first brand's four weeks (row 6) filled in.
    [Fact]
    public async Task WeeklyPlanExcelImportsTheBrandsWeeks()
    {
        var (exec, brand, tag, _) = ExecutiveWithBrand();
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        var template = await browser.PostForFile("btnCreateBrandExcel", ("ddlExecutive", exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3"));
        // Row 6 is the first brand's row, and columns C to F are its four weeks.
        var sheet = FillIn(template, 6, ("C6", 10), ("D6", 20), ("E6", 30), ("F6", 40));
        // The upload is named from the sheet kind, the executive's name, the month and the year
        // the template was made with.
        Assert.Contains("File imported successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "Brand_WeeklyPlanExcel_" + tag + " Exec_Mar_2024.xls", sheet)));
        // The four weeks are joined into one string so a single assertion checks them all in
        // order.
        Assert.Equal("10,20,30,40", Run("SELECT CAST(Week1 AS varchar) + ',' + CAST(Week2 AS varchar) + ',' + CAST(Week3 AS varchar) + ',' + CAST(Week4 AS varchar) FROM BrandMonthWeekProjection WHERE UserId = @p0 AND BrandId = @p1 AND Year = 2024 AND Month = 3", exec, brand));
    }

    // The party sheet as the page hands it out (a brand a column from C, its customers from row 7), the customer's target filled in.
    [Fact]
    public async Task WeeklyPlanExcelImportsThePartysTargets()
    {
        var (exec, brand, tag, customer) = ExecutiveWithBrand();
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        var template = await browser.PostForFile("btnCreatePartyExcel", ("ddlExecutive", exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3"));
        // SheetText shows the customer row's party, area and licence type as adjacent
        // comma-separated cells.
        Assert.Contains(tag + " Store,Hill,FL", Browser.SheetText(template));
        // C7 is the first brand's column on the first customer's row.
        Assert.Contains("File imported successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "Party_WeeklyPlanExcel_" + tag + " Exec_Mar_2024.xls", FillIn(template, 7, ("C7", 25)))));
        // Exactly one target row must exist, with year stored as text and TargetType 3.
        Assert.Equal(1, Run("SELECT COUNT(*) FROM CustomerTarget WHERE CustomerId = @p0 AND BrandId = @p1 AND Year = '2024' AND Month = 3 AND Quantity = 25 AND TargetType = 3", customer, brand));
    }

    // Fifty brands fill the party sheet's brand columns C to AZ exactly; its customers' rows end at AZ.
    [Fact]
    public async Task WeeklyPlanExcelPartySheetTakesBrandsUpToColumnAZ()
    {
        // The helper's brand plus the 49 from the loop (i = 2 to 50) make 50, and columns C (3rd)
        // to AZ (52nd) are 52 − 3 + 1 = 50 columns.
        var (exec, _, tag, _) = ExecutiveWithBrand();
        // The division is read back from the executive's link row so the new brands belong to the
        // same division.
        var division = Run("SELECT DivisionId FROM CustomerDivisionSalesman WHERE UserId = @p0", exec);
        for (int i = 2; i <= 50; i++)
            Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias, BrandSequence, BrandAliasSequence, DivisionId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                NewId(), tag + " Item " + i, NewId(), tag + " Brand " + i, tag + " B" + i, i, i.ToString("00"), division);
        using var browser = await OpenFromMenu("30.000", "1428.000", "WeeklyPlanExcel.aspx");
        var sheet = Browser.SheetText(await browser.PostForFile("btnCreatePartyExcel", ("ddlExecutive", exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3")));
        Assert.Contains(tag + " B50", sheet);
        Assert.Contains(tag + " Store,Hill,FL", sheet);
    }

    [Fact]
    public async Task PostProcessRunsQueuedReportsAndDrawsDashboards()
    {
        // The queued report's id also serves as the id of the SubGroupMaster row its script
        // selects and as part of its output file name.
        string queued = NewId(), user = NewId(), name = "P042c Row " + queued.Substring(9), file = "P042c_" + queued + ".xls";
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'FIELDACTIVITY', @p1, @p1, '')", queued, name);
        // Executed 0 marks the report as waiting; the post process must run its script and write
        // the Excel output under Reports/ with the given file name.
        Run("INSERT INTO PostFavouriteReportMaster (Id, cdate, script, format, Executed, Outputfilename) VALUES (@p0, getdate(), @p1, 'Excel', 0, @p2)",
            queued, "select Name from SubGroupMaster where Id = '" + queued + "'", file);
        // The four rows share report '1' and run from serial 0 to 3: 'Bar', a caption, then two
        // labelled values, 40 and 25.
        Run("INSERT INTO Dashboard (UserId, ReportId, SerialNo, Data, Value, Remark) VALUES (@p0, '1', 0, 'Bar', 0, ''), (@p0, '1', 1, 'P042c Sales', 0, ''), (@p0, '1', 2, 'North', 40, ''), (@p0, '1', 3, 'South', 25, '')", user);
        using var browser = await OpenFromMenu("30.000", "1429.000", "ImportPostProcess.aspx");
        Assert.Contains("Import Post Process completed.", await browser.Post("btnPostProcess"));
        // The Executed column comes back as a bool, so it is compared with true.
        Assert.Equal(true, Run("SELECT Executed FROM PostFavouriteReportMaster WHERE Id = @p0", queued));
        Assert.Contains(name, Encoding.UTF8.GetString(await browser.Download("Reports/" + file)));
        // The image is named after the user and the ReportId, and its first four bytes must be
        // "GIF8", the start of the GIF signature.
        Assert.Equal("GIF8", Encoding.ASCII.GetString(await browser.Download("DASHBOARD/" + user + "-1.gif"), 0, 4));
    }
}
