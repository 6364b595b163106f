using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 028: Master Template Importing (Imports) gives the CSV template of a master and imports masters from it,
// each row checked against the template's column checks first. No page in the build makes templates, so the test
// writes one to the database stand-in: holidays (HolidayMaster), its date and its remarks, the remarks compulsory.
public class Part028Tests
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

    // One template for the class: the page lists every visible insert template as a radio button (other tests' too),
    // and a form posted with each would choose none, so the posts name it.
    static readonly Lazy<string> Template = new(() =>
    {
        using var conn = Db();
        var id = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('028 Holidays', 'Master', 1, 0); SELECT SCOPE_IDENTITY()"));
        Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
            "VALUES (@T, 'HolidayDate', '', '', '', '', 1, 'HolidayMaster', 'Date', '', 1, 0)", ("@T", id));
        var remarks = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
            "VALUES (@T, 'Remarks', '', '', '', '', 2, 'HolidayMaster', 'Remarks', '', 1, 0); SELECT SCOPE_IDENTITY()", ("@T", id)));
        Run(conn, "INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, IsCompulsory) VALUES (@D, 1)", ("@D", remarks));
        return id;
    });

    static async Task<Browser> FromTheMenu()
    {
        _ = Template.Value;
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('SelsalixMasterTemplateImporting.aspx')", await browser.Post("Btn-1280.000"));
        Assert.Contains("028 Holidays", await browser.Open("SelsalixMasterTemplateImporting.aspx"));
        return browser;
    }

    static byte[] Csv(params string[] lines) => Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");

    [Fact]
    public async Task HolidaysAreImportedFromTheirTemplate()
    {
        using var browser = await FromTheMenu();

        // The insert template of the master, made on the server and sent as a zip by the hidden button.
        var box = Regex.Match(browser.Html, "name=\"(chkTemplates\\$\\d+)\" value=\"([^\"]*)\"[^>]*>\\s*<label for=\"[^\"]*\">028 Holidays<");
        Assert.Contains("Insert template downloded succesfully.", await browser.Post("btnInsertDownload", (box.Groups[1].Value, box.Groups[2].Value)));
        using var zip = new ZipArchive(new MemoryStream(await browser.PostForFile("btnHidden")));
        var header = new StreamReader(zip.Entries.Single(e => e.Name != "").Open()).ReadLine();
        Assert.Equal("HolidayDate,Remarks", header);

        // The filled template is checked, then imported.
        var page = await browser.PostFilesWithValues("btnValidate", new[] { ("rblTemplates", Template.Value) }, ("fupImportCSV", "028holidays.csv",
            Csv(header, "2031-01-15,028 Founders Day", "2031-03-02,028 Harvest Day")));
        Assert.Contains("File is valid.", page);
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnImportInsertCSV", ("rblTemplates", Template.Value)));

        using var conn = Db();
        using var cmd = new SqlCommand("SELECT Date, Remarks FROM HolidayMaster WHERE Remarks LIKE '028 %' ORDER BY Date", conn);
        using var reader = cmd.ExecuteReader();
        Assert.True(reader.Read());
        Assert.Equal((new DateTime(2031, 1, 15), "028 Founders Day"), (reader.GetDateTime(0), reader.GetString(1)));
        Assert.True(reader.Read());
        Assert.Equal((new DateTime(2031, 3, 2), "028 Harvest Day"), (reader.GetDateTime(0), reader.GetString(1)));
    }

    // A template of customer links (no customer master, so the links' bulk-update flag stays empty) points a link at
    // another customer.
    [Fact]
    public async Task CustomerLinksArePointedAtTheirNewCustomer()
    {
        using var conn = Db();
        var template = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('028 Customer Links', 'Master', 1, 0); SELECT SCOPE_IDENTITY()"));
        foreach (var (column, baseColumn, sequence) in new[] { ("LinkId", "Id", 1), ("Customer", "TargetId", 2) })
            Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
                "VALUES (@T, @C, '', '', '', '', @S, 'CustomerLink', @B, '', 1, 0)", ("@T", template), ("@C", column), ("@S", sequence), ("@B", baseColumn));
        var link = Convert.ToString(Run(conn, "INSERT INTO CustomerLink (DistributorId, Code, TargetId) VALUES ('000000000000028', '028C', '000000000000001'); SELECT SCOPE_IDENTITY()"));
        using var browser = await FromTheMenu();
        Assert.Contains("File is valid.", await browser.PostFilesWithValues("btnValidate", new[] { ("rblTemplates", template) }, ("fupImportCSV", "028links.csv", Csv("LinkId,Customer", link + ",000000000000028"))));
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnImportInsertCSV", ("rblTemplates", template)));
        Assert.Equal("000000000000028", Run(conn, "SELECT TargetId FROM CustomerLink WHERE Id = @L", ("@L", link)));
    }

    [Fact]
    public async Task BlankCompulsoryColumnIsReported()
    {
        using var browser = await FromTheMenu();
        var page = await browser.PostFilesWithValues("btnValidate", new[] { ("rblTemplates", Template.Value) }, ("fupImportCSV", "028blank.csv", Csv("HolidayDate,Remarks", "2031-05-05,")));
        Assert.Contains("File is Not valid,The Details error are listed below.", page);
        Assert.Contains("Blank Value", page);
        // The refused rows are offered for download in the insert section, as a zip of one CSV file.
        Assert.Contains("name=\"btnDownloadIncorrectData\"", page);
        using (var zip = new ZipArchive(new MemoryStream(await browser.PostForFile("btnDownloadIncorrectData", ("rblTemplates", Template.Value)))))
            Assert.Contains("2031-05-05", new StreamReader(zip.Entries.Single(e => e.Name != "").Open()).ReadToEnd());
        using var conn = Db();
        Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM HolidayMaster WHERE Date = '2031-05-05'")));
    }
}
