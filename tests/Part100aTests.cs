using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 100 (p100a's share): Import Customer Linking Exception Template (Imports, 2000). Its template is a workbook of a
// distributor's customers (the Exception sheet); the user fills the proposed customer, and its import turns the filled
// sheet into the linking template and the party-master insert template (a zip of two CSV files).
public class Part100aTests
{
    static object Run(string sql, params object[] values)
    {
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433"};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Screen()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('ImportCustomerLinkingExceptionTemplate.aspx')", await browser.Post("Btn-2000.000"));
        await browser.Open("ImportCustomerLinkingExceptionTemplate.aspx");
        return browser;
    }

    static string Entry(byte[] zip, string name)
    {
        using var archive = new ZipArchive(new MemoryStream(zip));
        return new StreamReader(archive.Entries.First(e => e.Name.Contains(name)).Open()).ReadToEnd();
    }

    // A sheet's cells (A1 → text) of an .xlsx workbook.
    internal static Dictionary<string, string> Cells(byte[] xlsx, string sheet)
    {
        using var archive = new ZipArchive(new MemoryStream(xlsx));
        string Read(string name) => new StreamReader(archive.GetEntry(name).Open()).ReadToEnd();
        var shared = Regex.Matches(Read("xl/sharedStrings.xml"), "<si>(.*?)</si>", RegexOptions.Singleline).Select(m => WebUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]+>", ""))).ToList();
        return Regex.Matches(Read("xl/worksheets/" + sheet), "<c r=\"([A-Z]+\\d+)\"([^>]*?)(?:/>|>(.*?)</c>)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m =>
        {
            var v = Regex.Match(m.Groups[3].Value, "<v>(.*?)</v>").Groups[1].Value;
            return m.Groups[2].Value.Contains("t=\"s\"") && v != "" ? shared[int.Parse(v)] : WebUtility.HtmlDecode(v);
        });
    }

    // A one-sheet workbook named Exception: each row's cells as text.
    internal static byte[] Workbook(params string[][] rows) => Workbook("Exception", rows);

    // A one-sheet workbook with the sheet's name: each row's cells as text.
    internal static byte[] Workbook(string sheet, params string[][] rows)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            void Add(string name, string xml) { using var w = new StreamWriter(zip.CreateEntry(name).Open()); w.Write(xml); }
            Add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
            Add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Add("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            Add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
            Add("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" +
                string.Concat(row.Select((text, c) => text == "" ? "" : $"<c r=\"{Column(c)}{r + 1}\" t=\"inlineStr\"><is><t>{WebUtility.HtmlEncode(text)}</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");
        }
        return stream.ToArray();
    }

    // The workbook with cells of a sheet typed in, as the user fills the template; a cell that holds a formula keeps it,
    // with the value given as its result, as Excel saves it.
    internal static byte[] Fill(byte[] xlsx, string sheet, params (string Cell, string Text)[] cells)
    {
        var stream = new MemoryStream();
        stream.Write(xlsx);
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update))
        {
            var entry = zip.GetEntry("xl/worksheets/" + sheet);
            string xml;
            using (var r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
            foreach (var (cell, text) in cells)
                xml = Regex.Replace(xml, $"<c r=\"{cell}\"([^>]*?)(?:/>|>(.*?)</c>)", m =>
                {
                    string style = Regex.Replace(m.Groups[1].Value, " t=\"\\w+\"", ""), formula = Regex.Match(m.Groups[2].Value, "<f>.*?</f>").Value;
                    return formula == "" ? $"<c r=\"{cell}\"{style} t=\"inlineStr\"><is><t>{WebUtility.HtmlEncode(text)}</t></is></c>"
                        : $"<c r=\"{cell}\"{style} t=\"str\">{formula}<v>{WebUtility.HtmlEncode(text)}</v></c>";
                });
            entry.Delete();
            using var w = new StreamWriter(zip.CreateEntry("xl/worksheets/" + sheet).Open());
            w.Write(xml);
        }
        return stream.ToArray();
    }

    static string Column(int c) => c < 26 ? ((char)('A' + c)).ToString() : Column(c / 26 - 1) + (char)('A' + c % 26);

    // A new customer of a distributor (linked to its unknown customer) is listed in the template; the filled sheet
    // proposes an existing customer for it, and the import writes the link to that customer into the linking template.
    [Fact]
    public async Task ImportTurnsTheFilledTemplateIntoTheLinkingTemplate()
    {
        string area = NewId(), dist = NewId(), unknown = NewId(), target = NewId(), code = "C100a" + dist.Substring(9), shop = "P100a Shop " + dist.Substring(9);
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0)", area);
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0)", area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive, UnkCustomerId) VALUES (@p0, @p1, 'E100a', @p2, 1, @p3)", dist, "P100a Dist " + dist.Substring(9), area, unknown);
        Run("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, 'P100a Unknown'), (@p1, 'P100a Target')", unknown, target);
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, @p3)", dist, code, shop, unknown);
        var keyId = Run("SELECT Id FROM CustomerLink WHERE DistributorId = @p0", dist).ToString();
        // The party-master insert template (a site's own setup) that the import fills for customers it must make.
        if (Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateDetails WHERE BaseTable = 'CustomerMaster'")) == 0)
            Run("INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, Sequence, BaseTable, BaseTableColumn, Visible) VALUES (1001, 'Name', 1, 'CustomerMaster', 'Name', 1)");

        using var browser = await Screen();
        Assert.Contains($"value=\"{dist}\"", browser.Html);
        Assert.Contains("Template created Succesfully.", await browser.Post("btnInsertDownload", ("rbnType", "New"), ("lstDistributor", dist)));
        // The image button's click, with its coordinates.
        var templates = await browser.PostForFile("__EVENTARGUMENT", ("btnExport.x", "1"), ("btnExport.y", "1"));
        byte[] template;
        string name;
        using (var archive = new ZipArchive(new MemoryStream(templates)))
        {
            var entry = archive.Entries.Single(e => e.Name.Contains("_CustomerExceptionExcelTemplate_"));
            name = entry.Name;
            using var copy = new MemoryStream();
            entry.Open().CopyTo(copy);
            template = copy.ToArray();
        }
        var cells = Cells(template, "sheet2.xml");  // the Exception sheet (the hidden Data sheet holds the lists)
        var headings = Enumerable.Range(0, 31).Select(c => cells.GetValueOrDefault(Column(c) + "1", "")).ToArray();
        var row = Enumerable.Range(0, 31).Select(c => cells.GetValueOrDefault(Column(c) + "2", "")).ToArray();
        Assert.Equal(shop, row[Array.IndexOf(headings, "Distributor Customer Name")]);
        Assert.Equal(unknown.TrimStart('0'), row[Array.IndexOf(headings, "Existing Selsalix ID")]);
        var filled = Fill(template, "sheet2.xml", (Column(Array.IndexOf(headings, "Proposed Selsalix ID")) + "2", target.TrimStart('0')));

        await browser.Post("btnInsertTemplate");
        Assert.Contains("File is valid.", await browser.PostFiles("btnValidate", ("fupImportCSV", name, filled)));
        var linking = Entry(await browser.PostForFile("btnImportInsertCSV"), "_ImportCustomerLinkingTemplate_").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("Distributorid,Code,Targetid,GroupId,SubGroupId,UniqueId,TableName", linking[0]);
        Assert.Equal($"{dist.TrimStart('0')},{code},{target},,,{keyId},CUSTOMERLINK", linking[1]);
    }

    // A sheet with no proposed customer, GST or PAN number filled in is refused.
    [Fact]
    public async Task ValidateRefusesASheetWithNothingProposed()
    {
        using var browser = await Screen();
        await browser.Post("btnInsertTemplate");
        var sheet = Workbook(new[] { "Distributor Customer Code", "Proposed Selsalix ID", "Proposed GST Number", "Proposed PAN Number" }, new[] { "C100a", "", "", "" });
        Assert.Contains("Please fill data in excel file.", await browser.PostFiles("btnValidate", ("fupImportCSV", "p100aempty.xlsx", sheet)));
    }
}
