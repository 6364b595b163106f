using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 099's SelsalixMasterTemplateImporting is a copy of 028's Master Template Importing (Imports), which is built;
// Part028Tests imports new masters from an insert template. These take the page's other import: an update template
// changes the ticked columns of existing masters, found by the template's key column. No page in the build makes
// templates, so the test writes one: holidays (HolidayMaster) found by their Id, their remarks changed.
public class Part099aTests
{
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    // One update template for the class: the page lists every visible update template as a radio button.
    static readonly Lazy<string> Template = new(() =>
    {
        using var conn = Db();
        var id = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('099 Holiday Remarks', 'Master', 1, 1); SELECT SCOPE_IDENTITY()"));
        Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
            "VALUES (@T, 'HolidayId', '', '', '', '', 1, 'HolidayMaster', 'Id', '', 1, 1)", ("@T", id));
        Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
            "VALUES (@T, 'Remarks', '', '', '', '', 2, 'HolidayMaster', 'Remarks', '', 1, 0)", ("@T", id));
        return id;
    });

    static string Holiday(string remarks)
    {
        using var conn = Db();
        return Convert.ToString(Run(conn, "INSERT INTO HolidayMaster (Date, Remarks) VALUES ('2032-04-01', @R); SELECT SCOPE_IDENTITY()", ("@R", remarks)));
    }

    static string Remarks(string holiday)
    {
        using var conn = Db();
        return Convert.ToString(Run(conn, "SELECT Remarks FROM HolidayMaster WHERE Id = @Id", ("@Id", holiday)));
    }

    static async Task<Browser> FromTheMenu()
    {
        _ = Template.Value;
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('SelsalixMasterTemplateImporting.aspx')", await browser.Post("Btn-1280.000"));
        Assert.Contains("099 Holiday Remarks", await browser.Open("SelsalixMasterTemplateImporting.aspx"));
        return browser;
    }

    // Choosing the master to update posts back and lists its columns (all but the key) to tick. The later posts name
    // the master again: other tests' update templates stand beside it, and a form posted with each would choose none.
    static async Task<((string Name, string Value) Master, (string Name, string Value) Column)> ChooseMaster(Browser browser)
    {
        var radio = Regex.Match(browser.Html, "id=\"(rblUpdateMaster_\\d+)\" type=\"radio\" name=\"rblUpdateMaster\" value=\"([^\"]*)\"[^>]*>\\s*<label for=\"[^\"]*\">099 Holiday Remarks<");
        var page = await browser.Post("__EVENTARGUMENT", ("rblUpdateMaster", radio.Groups[2].Value), ("__EVENTTARGET", radio.Groups[1].Value.Replace('_', '$')));
        var column = Regex.Match(page, "name=\"(chkMasterColumn\\$\\d+)\" value=\"([^\"]*)\"[^>]*>\\s*<label for=\"[^\"]*\">Remarks<");
        return (("rblUpdateMaster", radio.Groups[2].Value), (column.Groups[1].Value, column.Groups[2].Value));
    }

    static byte[] Csv(params string[] lines) => Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");

    [Fact]
    public async Task HolidayRemarksAreUpdatedFromTheirTemplate()
    {
        var holiday = Holiday("099 Old Remarks");
        using var browser = await FromTheMenu();

        // The update template of the master, made on the server and sent as a zip by the hidden button.
        var box = Regex.Match(browser.Html, "name=\"(chkUpdateDownloadTemplate\\$\\d+)\" value=\"([^\"]*)\"[^>]*>\\s*<label for=\"[^\"]*\">099 Holiday Remarks<");
        Assert.Contains("id=\"lblCreateUpdateMessage\">Update template downloded succesfully.<", await browser.Post("btnUpdateDownloadTemplate", (box.Groups[1].Value, box.Groups[2].Value)));
        using var zip = new ZipArchive(new MemoryStream(await browser.PostForFile("btnHidden")));
        var header = new StreamReader(zip.Entries.Single(e => e.Name != "").Open()).ReadLine();
        Assert.Equal("HolidayId,Remarks", header);

        // The filled template is checked against the ticked column, then imported.
        var (master, column) = await ChooseMaster(browser);
        var page = await browser.PostFilesWithValues("btnValidateUpdateFile", new[] { master, column },
            ("fuUpdateTemplate", "099holidays.csv", Csv(header, holiday + ",099 New Remarks")));
        Assert.Contains("File is valid.", page);
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnImportUpdateFile", master));
        Assert.Equal("099 New Remarks", Remarks(holiday));
    }

    [Fact]
    public async Task UpdateWithNoColumnTickedIsRefused()
    {
        var holiday = Holiday("099 Kept Remarks");
        using var browser = await FromTheMenu();
        var (master, _) = await ChooseMaster(browser);
        var page = await browser.PostFilesWithValues("btnValidateUpdateFile", new[] { master }, ("fuUpdateTemplate", "099nocolumn.csv", Csv("HolidayId,Remarks", holiday + ",099 Changed")));
        Assert.Contains("Please select column for Update.", page);
        Assert.DoesNotContain("File is valid.", page);
        Assert.Equal("099 Kept Remarks", Remarks(holiday));
    }
}
