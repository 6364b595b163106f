using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 073: Show Chart (ShowChart.aspx), one dashboard report's chosen items drawn as a chart. Welcome's dashboard
// thumbnails open it (CallChartFunction(report)); the import post process draws those thumbnails from the DASHBOARD
// rows. No built page makes dashboard rows from a favourite report, so the test writes them, for a user of its own
// (Welcome shows the thumbnails only to a user who has no HTML dashboard).
public class Part073Tests
{
    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task ShowChartDrawsTheChosenItemsOfAWelcomeThumbnail()
    {
        string user = NewId(), fav = NewId(), login = "u073" + user.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, '" + Db.Pw + "', 2, 1, 0)", user, login);
        Run("INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard, GraphType) VALUES (@p0, @p1, 1, 'Bar')", fav, user);
        Run("INSERT INTO Dashboard (UserId, FavouriteId, ReportId, SerialNo, Data, Value, Remark) VALUES (@p0, @p1, '3', 0, 'Bar', 0, @p1), (@p0, @p1, '3', 1, 'P073 Sales', 0, @p1)," +
            " (@p0, @p1, '3', 2, 'North', 40, @p1), (@p0, @p1, '3', 3, 'South', 25, @p1), (@p0, @p1, '3', 4, 'East', 30, @p1), (@p0, @p1, '3', 5, 'West', 10, @p1)," +
            " (@p0, @p1, '3', 6, 'Centre', 20, @p1), (@p0, @p1, '3', 7, 'Coast', 15, @p1)", user, fav);

        using (var admin = new Browser())
        {
            await admin.Open("Login.aspx");
            await admin.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
            await admin.Open("Menu.aspx");
            await admin.Post("MenuBtn-30.000");
            Assert.Contains("go('ImportPostProcess.aspx')", await admin.Post("Btn-1429.000"));
            await admin.Open("ImportPostProcess.aspx");
            Assert.Contains("Import Post Process completed.", await admin.Post("btnPostProcess"));
        }

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        Assert.Contains("javascript:CallChartFunction(3);", browser.Html);
        Assert.Contains("window.open('ShowChart.aspx?Id=' + id)", browser.Html);
        var page = await browser.Open("ShowChart.aspx?Id=3");
        Assert.Contains("<option value=\"7\">Coast</option>", page);

        // Nothing chosen: no chart.
        Assert.DoesNotContain("-Temp.gif", await browser.Post("btnGenerate"));

        // Five items chosen: five bars, 70 px each beside a 40 px margin.
        Assert.Contains($"DASHBOARD/{user}-3-Temp.gif", await browser.PostSelected("btnGenerate", "lstItems", "2", "3", "4", "5", "6"));
        var gif = await browser.Download($"DASHBOARD/{user}-3-Temp.gif");
        Assert.Equal("GIF8", Encoding.ASCII.GetString(gif, 0, 4));
        Assert.Equal(40 + 70 * 5, gif[6] + gif[7] * 256);
    }
}
