/*
 * Integration test for the customer link Excel import. It seeds an area, a distributor, two
 * customers and a link pointing at one of them, then downloads the template the page creates. It
 * edits one cell inside the xlsx zip so that the link names the other customer, uploads the file
 * and checks the link's target in the database.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 007's CustomerLinkExcel import: the template it sends, filled in, is read through the OLE DB Excel stand-in (stubs/OleDbExcel).
public class Part007ImportTests
{
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Random number padded with zeros to 15 digits, e.g. 1234567 becomes 000000001234567.
    /// </summary>
    static string NumericId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // The distributor's template as the page sends it (Create Excel: the link rows, the parties to pick from in H and I, the
    // distributor in J1 and 1 in J2), with another party picked in Link Party: the import links the code to that party.
    [Fact]
    public async Task CustomerLinkExcelImportLinksTheCodeToThePickedParty()
    {
        // The tag is the first 8 hex characters of a new GUID in upper case; it is added to names
        // and codes so that each run's rows are distinct.
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), area = NumericId(), dist = NumericId(), old = NumericId(), picked = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0)", area, "007i Area " + tag);
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0)", area);
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, "007i Dist " + tag, area);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '77')", old, "007i Old " + tag);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '78')", picked, "007i Picked " + tag);
            Run(conn, "INSERT INTO CustomerLink (DistributorId, Code, Name, LicenceType, LicenceNo, TargetId) VALUES (@p0, @p1, @p2, 'FL', '77', @p3)", dist, "C" + tag, "007i Their Shop " + tag, old);
        }
        using var browser = await Browser.AdminOnMenu();
        await browser.Open("CustomerLinkExcel.aspx");
        // The template is copied into a MemoryStream so ZipArchive can open it in Update mode; the
        // true flag leaves the stream open for ToArray after the archive is disposed.
        var sheet = new MemoryStream();
        sheet.Write(await browser.PostForFile("btnCreateExcel", ("ddlDistributor", dist)));
        using (var zip = new ZipArchive(sheet, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            Assert.Matches("<c r=\"G2\"", xml);  // the link row's Link Party
            // Replaces the G2 cell, whether self-closing or with content, with an inline string in
            // the form party_area_licence no_licence type of the picked customer; the lazy .*?
            // stops at the first </c>.
            xml = Regex.Replace(xml, "<c r=\"G2\"[^>]*?(/>|>.*?</c>)", $"<c r=\"G2\" t=\"inlineStr\"><is><t>007i Picked {tag}_North_78_FL</t></is></c>");
            // Deleting and recreating the entry gives an empty stream for the edited XML.
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            writer.Write(xml);
        }
        // The upload name carries the tag and the template suffix; the reply must report success
        // before the database is checked.
        Assert.Contains("File Upload Successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "007iDist" + tag + "_CustomerLinkExcelTemplate.xls", sheet.ToArray())));
        using (var conn = Db())
            Assert.Equal(picked, Run(conn, "SELECT TargetId FROM CustomerLink WHERE DistributorId = @p0 AND Code = @p1", dist, "C" + tag));
    }
}
