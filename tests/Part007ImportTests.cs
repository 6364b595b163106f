using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 007's CustomerLinkExcel import: the filled template is read through the OLE DB Excel stand-in (stubs/OleDbExcel).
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

    static string NumericId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // The distributor's template (its export: the link rows, the parties to pick from in H and I, the distributor in J1
    // and 1 in J2) with another party picked in Link Party: the import links the code to that party.
    [Fact]
    public async Task CustomerLinkExcelImportLinksTheCodeToThePickedParty()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), dist = NumericId(), old = NumericId(), picked = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "007i Dist " + tag);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '77')", old, "007i Old " + tag);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '78')", picked, "007i Picked " + tag);
            Run(conn, "INSERT INTO CustomerLink (DistributorId, Code, Name, LicenceType, LicenceNo, TargetId) VALUES (@p0, @p1, @p2, 'FL', '77', @p3)", dist, "C" + tag, "007i Their Shop " + tag, old);
        }
        var sheet = Part100aTests.Workbook(
            new[] { "DistibutorId", "Distibutor", "Code", "Party Name", "Licence Type", "Licence No", "Link Party", $"007i Old {tag}_North_77_FL", old, dist },
            new[] { dist, "007i Dist " + tag, "C" + tag, "007i Their Shop " + tag, "FL", "77", $"007i Picked {tag}_North_78_FL", $"007i Picked {tag}_North_78_FL", picked, "1" });

        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("CustomerLinkExcel.aspx");
        Assert.Contains("File Upload Successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "p007i" + tag + ".xlsx", sheet)));
        using (var conn = Db())
            Assert.Equal(picked, Run(conn, "SELECT TargetId FROM CustomerLink WHERE DistributorId = @p0 AND Code = @p1", dist, "C" + tag));
    }
}
