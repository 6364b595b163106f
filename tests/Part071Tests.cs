using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 071: VolumePerformance (pridaTia.VolumePerformance), the menu's Volume Performance (Reports, 1357), whose report
// and export Part035Tests test. 071's copy adds the access check: a user with no rights to the screen is sent to the menu.
public class Part071Tests
{
    [Fact]
    public async Task VolumePerformanceSendsAUserWithoutRightsToTheMenu()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "u071" + id.Substring(9);
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using (var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false"))
        {
            conn.Open();
            using var cmd = new SqlCommand("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 2, 1, 0)", conn);
            cmd.Parameters.AddWithValue("@p0", id);
            cmd.Parameters.AddWithValue("@p1", login);
            cmd.ExecuteNonQuery();
        }

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("VolumePerformance.aspx");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.DoesNotContain("ddlState", browser.Html);
    }
}
