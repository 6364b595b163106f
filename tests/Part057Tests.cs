using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 057: Password Policy Settings (Administration), the policy's settings in a grid whose values are edited in place.
// A changed PASSWORDEXPIRYDAYS moves every policy user's expiry date by the new days less the old; the test puts
// the settings and the dates back as they were.
public class Part057Tests
{
    static object Sql(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // Logs in as admin and opens the page from the menu: Administration, then its tile.
    static async Task<Browser> AtSettings()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('passwordpolicysettings.aspx')", await browser.Post("Btn-1570.000"));
        await browser.Open("passwordpolicysettings.aspx");
        return browser;
    }

    // The name of the text box on the grid's row of a key.
    static string Box(string html, string key) =>
        Regex.Match(html, ">" + key + "</td>.*?name=\"([^\"]*txtvalue)\"", RegexOptions.Singleline).Groups[1].Value;

    [Fact]
    public async Task ChangedExpiryDaysAreSavedAndMoveTheExpiryDates()
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var old = Convert.ToInt32(Sql("SELECT Value FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDEXPIRYDAYS'"));
        var dates = new List<(string, object)>();
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using (var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false"))
        {
            conn.Open();
            using var reader = new SqlCommand("SELECT USERID, EXPIRYDATE FROM PAASSWORDPOLICY", conn).ExecuteReader();
            while (reader.Read()) dates.Add((reader.GetString(0), reader.GetValue(1)));
        }
        var locked = Sql("SELECT Value FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDLOGINLOCKEDLIMIT'").ToString();
        Sql("INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, EXPIRYDATE, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED) VALUES (@Id, @Id, 'x', DATEADD(DAY, 30, GETDATE()), 0, 0, 0)", ("@Id", id));
        try
        {
            using var browser = await AtSettings();
            Assert.Contains($">PASSWORDEXPIRYDAYS</td><td>{old}</td>", browser.Html.Replace("\r\n", "").Replace("\n", ""));
            // A refused value first: the expiry days changed after it still move the dates.
            Assert.Contains("should be integer only", await browser.Post("btnUpdateGrd", (Box(browser.Html, "PASSWORDLOGINLOCKEDLIMIT"), "three")));
            var page = await browser.Post("btnUpdateGrd", (Box(browser.Html, "PASSWORDLOGINLOCKEDLIMIT"), locked), (Box(browser.Html, "PASSWORDEXPIRYDAYS"), (old - 7).ToString()));
            Assert.Contains("Values get updated succesfully", page);
            Assert.Equal((old - 7).ToString(), Sql("SELECT Value FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDEXPIRYDAYS'"));
            Assert.Equal(23, Sql("SELECT DATEDIFF(DAY, GETDATE(), EXPIRYDATE) FROM PAASSWORDPOLICY WHERE USERID = @Id", ("@Id", id)));
        }
        finally
        {
            Sql("UPDATE PPASSWORDPOLICYSETTINGS SET Value = @Value WHERE KeyName = 'PASSWORDEXPIRYDAYS'", ("@Value", old.ToString()));
            Sql("DELETE FROM PAASSWORDPOLICY WHERE USERID = @Id", ("@Id", id));
            foreach (var (user, date) in dates)
                Sql("UPDATE PAASSWORDPOLICY SET EXPIRYDATE = @Date WHERE USERID = @Id", ("@Date", date), ("@Id", user));
        }
    }

    [Fact]
    public async Task ANumberSettingRefusesLetters()
    {
        var old = Sql("SELECT Value FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDLOGINLOCKEDLIMIT'");
        using var browser = await AtSettings();
        var page = await browser.Post("btnUpdateGrd", (Box(browser.Html, "PASSWORDLOGINLOCKEDLIMIT"), "three"));
        Assert.Contains("The Value for Key PASSWORDLOGINLOCKEDLIMIT should be integer only", page);
        Assert.Equal(old, Sql("SELECT Value FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDLOGINLOCKEDLIMIT'"));
    }
}
