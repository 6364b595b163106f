using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 065's Reporting Cut Off Date Master, opened from the menu (Database/Data/ControlMaster.sql, 1650). The
// cut-off dates are 066's AddReportingCutOffDate's to add; this test writes them, with the distributors and the
// admin's area that the search reads, to the database stand-in.
public class Part065Tests
{
    const string Admin = "000000000000001";

    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    [Fact]
    public async Task ReportingCutOffDateMasterFindsTheDistributorsCutOffDatesByName()
    {
        string area = Tag().PadLeft(15, '0'), name = "065 Dist " + Tag();
        string d1 = Tag().PadLeft(15, '0'), d2 = Tag().PadLeft(15, '0');
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using (var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false"))
        {
            conn.Open();
            var cmd = new SqlCommand("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @A);" +
                " INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@A, @A);" +
                " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D1, @N, @A), (@D2, '065 Other ' + @N, @A);" +
                " INSERT INTO ReportingCutOffDate (DistributorId, CutOffDate, InsertedDate) VALUES (@D1, '2024-03-15', '2024-03-01'), (@D2, '2024-04-20', '2024-04-01')", conn);
            cmd.Parameters.AddWithValue("@U", Admin);
            cmd.Parameters.AddWithValue("@A", area);
            cmd.Parameters.AddWithValue("@N", name);
            cmd.Parameters.AddWithValue("@D1", d1);
            cmd.Parameters.AddWithValue("@D2", d2);
            cmd.ExecuteNonQuery();
        }
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('reportingcutoffdatemaster.aspx')", await browser.Post("Btn-1650.000"));
        Assert.Contains("name=\"txtName\"", await browser.Open("reportingcutoffdatemaster.aspx"));
        // Both of the area's distributors match the name; each with its dates as dd-Mon-yyyy.
        var page = await browser.Post("btnSearch", ("txtName", name));
        Assert.Matches("<td>" + name + "</td>\\s*<td>15-Mar-2024</td>\\s*<td>01-Mar-2024</td>", page);
        Assert.Matches("<td>065 Other " + name + "</td>\\s*<td>20-Apr-2024</td>", page);
        page = await browser.Post("btnSearch", ("txtName", "065 Other " + name));
        Assert.DoesNotContain("<td>" + name + "</td>", page);
        // The exports (the admin holds their rights) write the rows found: to the sheet the page opens, and to text.
        Assert.Contains("065 Other " + name, Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains("065 Other " + name, Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }
}
