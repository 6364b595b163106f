/*
 * Drives the Master Template Importing page as the administrator through two import cases. In each
 * test, Run first writes a template straight into the database: a visible master row, then detail
 * rows ordered by Sequence, and for one test a compulsory check. FromTheMenu then reaches the page
 * through the menu tiles. Next, a CSV built by Csv is posted to the validate button, and the
 * import button is posted with the template's radio value. The import post carries no file, so
 * each test validates first in the same browser. Finally Run reads back the row the import wrote.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 028: Master Template Importing's checks on plain input, through the page as a user does.
public class Part028bTests
{
    /// <summary>
    /// Each call opens a new connection on the port from SQL_PORT, or 1433 when it is unset, and
    /// the caller disposes it with using.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// ExecuteScalar gives the first column of the first row. For an insert followed by SELECT
    /// SCOPE_IDENTITY() that is the new identity, which Convert.ToString turns into the text posted
    /// as the template's radio value.
    /// </summary>
    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Lines are joined and ended with CRLF, so Csv("A,B", "1,2") gives "A,B\r\n1,2\r\n". ASCII
    /// encoding turns any non-ASCII character into '?'.
    /// </summary>
    static byte[] Csv(params string[] lines) => Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");

    /// <summary>
    /// Posts the menu tile and then the screen's tile, and checks that the tile's reply sends the
    /// browser to the importing page before opening it.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('SelsalixMasterTemplateImporting.aspx')", await browser.Post("Btn-1280.000"));
        await browser.Open("SelsalixMasterTemplateImporting.aspx");
        return browser;
    }

    // Each row of a distributor division verification import keeps its own from-date, not the first row's.
    [Fact]
    public async Task EachVerificationRowKeepsItsOwnFromDate()
    {
        using var conn = Db();
        var template = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('028b Verifications', 'Master', 1, 0); SELECT SCOPE_IDENTITY()"));
        // The loop keeps only the last returned detail id, the ValidatedFromDate row (sequence 3),
        // which is then made compulsory. Each column's BaseTableColumn is the same name as its
        // ColumnName.
        string date = "";
        foreach (var (column, sequence) in new[] { ("DistributorId", 1), ("DivisionId", 2), ("ValidatedFromDate", 3) })
            date = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
                "VALUES (@T, @C, '', '', '', '', @S, 'DistributorDivisionVerification', @C, '', 1, 0); SELECT SCOPE_IDENTITY()", ("@T", template), ("@C", column), ("@S", sequence)));
        Run(conn, "INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, IsCompulsory) VALUES (@D, 1)", ("@D", date));
        // A random 7- to 10-digit number padded to 15 characters, e.g. 1234567 becomes
        // "000000001234567", keeps this run's rows apart from earlier runs'.
        string dist = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

        using var browser = await FromTheMenu();
        // Both rows share the distributor but have different divisions and dates, so a second row
        // given the first row's date would fail the last assertion.
        Assert.Contains("File is valid.", await browser.PostFilesWithValues("btnValidate", new[] { ("rblTemplates", template) }, ("fupImportCSV", "028bverify.csv",
            Csv("DistributorId,DivisionId,ValidatedFromDate", dist + ",000000000000001,2031-01-15", dist + ",000000000000002,2031-06-20"))));
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnImportInsertCSV", ("rblTemplates", template)));
        // Run returns the column's DateTime, which must equal midnight of the date in the CSV.
        Assert.Equal(new DateTime(2031, 1, 15), Run(conn, "SELECT ValidatedFromDate FROM DistributorDivisionVerification WHERE DistributorId = @D AND DivisionId = '000000000000001'", ("@D", dist)));
        Assert.Equal(new DateTime(2031, 6, 20), Run(conn, "SELECT ValidatedFromDate FROM DistributorDivisionVerification WHERE DistributorId = @D AND DivisionId = '000000000000002'", ("@D", dist)));
    }

    // A route outlet row with a single outlet (no '|') is imported as that route's outlet.
    [Fact]
    public async Task SingleOutletOfARouteIsImported()
    {
        using var conn = Db();
        var template = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('028b Route Outlets', 'Master', 1, 0); SELECT SCOPE_IDENTITY()"));
        foreach (var (column, sequence) in new[] { ("RouteId", 1), ("OutletId", 2) })
            Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary) " +
                "VALUES (@T, @C, '', '', '', '', @S, 'RouteOutletMaster', @C, '', 1, 0)", ("@T", template), ("@C", column), ("@S", sequence));
        // The route id is not padded, so it is the bare random number.
        string route = Random.Shared.Next(1000000, int.MaxValue).ToString();

        using var browser = await FromTheMenu();
        Assert.Contains("File is valid.", await browser.PostFilesWithValues("btnValidate", new[] { ("rblTemplates", template) }, ("fupImportCSV", "028broutes.csv",
            Csv("RouteId,OutletId", route + ",000000000000028"))));
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnImportInsertCSV", ("rblTemplates", template)));
        Assert.Equal("000000000000028", Run(conn, "SELECT OutletId FROM RouteOutletMaster WHERE RouteId = @R", ("@R", route)));
    }
}
