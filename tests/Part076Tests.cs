using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 076: templateimporting (pridaTia.TemplateImporting), the menu's Template Importing (Imports, 1760). Each ticked
// template's rows changed since the download date chosen in its row are written as a CSV file, and the files are sent
// as one zip. The templates (TemplateMaster 1 and 2: SubGroupMaster rows of the group the template is named after)
// are made by the test.
public class Part076Tests
{
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Template id, named after a group of its own, last downloaded on 2020-01-01, with one group row changed before
    // that date and one after.
    static string MakeTemplate(int id, string tag)
    {
        string group = "G076" + id + tag;
        Run("DELETE FROM TemplateMaster WHERE Id = @Id; DELETE FROM TemplateDetails WHERE TemplateMasterId = @Id; DELETE FROM TemplateUploading WHERE TemplateMasterId = @Id", ("@Id", id));
        Run("INSERT INTO TemplateMaster (Id, TemplateName, IsActive) VALUES (@Id, @N, 1)", ("@Id", id), ("@N", group));
        Run("INSERT INTO TemplateDetails (TemplateMasterId, ColumnName, ColumnNameAlias, Sequence) VALUES (@Id, 'Name', 'GroupName', 1), (@Id, 'Alias', 'GroupAlias', 2)", ("@Id", id));
        Run("INSERT INTO TemplateUploading (TemplateMasterId, UploadDate) VALUES (@Id, '2020-01-01')", ("@Id", id));
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, LASTEDITDATE) VALUES (@A, @G, @NA, 'old', '2019-06-01')", ("@A", NewId()), ("@G", group), ("@NA", "Old " + group));
        return group;
    }

    static async Task<Browser> OpenFromMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('templateimporting.aspx')", await browser.Post("Btn-1760.000"));
        await browser.Open("templateimporting.aspx");
        return browser;
    }

    // The grid row's field name prefix (gdv$ctl02$) and its chosen download date, found by the template's name.
    static (string Row, string Date) RowOf(string html, string template)
    {
        var row = Regex.Match(html, "<tr>(?:(?!</tr>).)*>" + template + "<(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
        var name = Regex.Match(row, "name=\"([^\"]*\\$)cmbUploadedDate\"").Groups[1].Value;
        return (name, WebUtility.HtmlDecode(Regex.Match(row, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value));
    }

    [Fact]
    public async Task TemplateImportingZipsTheRowsChangedSinceTheChosenDownload()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        // Templates 1 and 2 are the page's group templates; the shipped details of template 1 (126's unknown-party list,
        // Database/Data/TemplateDetails.sql) are set aside while the test uses them, and put back after.
        Run("UPDATE TemplateDetails SET TemplateMasterId = -TemplateMasterId WHERE TemplateMasterId IN (1, 2)");
        try
        {
            await ZipsTheRowsChangedSinceTheChosenDownload(tag);
        }
        finally
        {
            Run("DELETE FROM TemplateMaster WHERE Id IN (1, 2); DELETE FROM TemplateDetails WHERE TemplateMasterId IN (1, 2); DELETE FROM TemplateUploading WHERE TemplateMasterId IN (1, 2)");
            Run("UPDATE TemplateDetails SET TemplateMasterId = -TemplateMasterId WHERE TemplateMasterId IN (-1, -2)");
        }
    }

    async Task ZipsTheRowsChangedSinceTheChosenDownload(string tag)
    {
        string g1 = MakeTemplate(1, tag), g2 = MakeTemplate(2, tag);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, LASTEDITDATE) VALUES (@A, @G, @N, 'A, new', '2021-05-01')", ("@A", NewId()), ("@G", g1), ("@N", "New " + g1));
        using var browser = await OpenFromMenu();
        var (row1, date1) = RowOf(browser.Html, g1);
        var (row2, date2) = RowOf(browser.Html, g2);
        Assert.NotEqual("", date1);
        var page = await browser.Post("btnTemplate", (row1 + "chkSelect", "on"), (row1 + "cmbUploadedDate", date1), (row2 + "chkSelect", "on"), (row2 + "cmbUploadedDate", date2));
        Assert.Contains("Data Download Success.", page);
        Assert.Contains("No Latest Update.", page);
        Assert.Contains("DownloadFiles();", page);
        using var zip = new ZipArchive(new MemoryStream(await browser.PostForFile("btnHidden")));
        Assert.Single(zip.Entries, e => e.Name.EndsWith(".csv"));
        var csv = new StreamReader(zip.GetEntry("Files/" + g1 + ".csv").Open()).ReadToEnd();
        Assert.Equal("\"GroupName\",\"GroupAlias\",\r\n\"New " + g1 + "\",\"A; new\",\r\n", csv);
    }

    [Fact]
    public async Task TemplateImportingWithNoTemplateTickedHasNothingToDownload()
    {
        using var browser = await OpenFromMenu();
        await browser.Post("btnTemplate");
        Assert.Contains("No Latest Data to Download.", await browser.Post("btnHidden"));
    }
}
