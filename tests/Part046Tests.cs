/*
 * Tests three administration and dashboard screens by writing SubGroupMaster rows directly and
 * then posting to each screen as the admin. Run executes one parameterised statement on a fresh
 * connection, and Scalar reads one value through Db.Positional using the same positional @p0, @p1
 * binding. Module and licence-type names carry their random id, so any text the tests find in a
 * page can only come from rows this run wrote. The sign-off tests read back TSMSignOff rows for
 * the user id '000000000000001', and the premises test reads the OFFLICENCE setting that the save
 * writes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 046: Graph Test (Dashboards, 1460), TSM Sign Off (Administration, 1461; the login id is the user's Id), Premises
// Selection (Administration, 1462). No page in the build makes modules or licence types (SubGroupMaster rows), so the test writes its own to the database stand-in.
public class Part046Tests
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

    /// <summary>
    /// Counts come back as objects and are converted to long before they are compared with 1L or
    /// 0L.
    /// </summary>
    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> OpenScreen(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    [Fact]
    public async Task GraphTestOpens()
    {
        // Only checks that the page renders its form1 element, since no graph data is seeded.
        using var browser = await OpenScreen("40.000", "1460.000", "GraphTest.aspx");
        Assert.Contains("id=\"form1\"", browser.Html);
    }

    [Fact]
    public async Task TsmSignOffKeepsTheModulesTickedYes()
    {
        string signed = NewId(), other = NewId();
        // Name and Alias both take @p1, so one value fills both columns.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'MODULE', @p1, @p1)", signed, "P046 Orders " + signed);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'MODULE', @p1, @p1)", other, "P046 Stock " + other);
        using var browser = await OpenScreen("60.000", "1461.000", "TSMSignOff.aspx");
        Assert.Contains("P046 Orders " + signed, browser.Html);
        // The radio pair of our first module follows its name; every other pair posts No.
        var group = System.Text.RegularExpressions.Regex.Match(browser.Html, "P046 Orders " + signed + "</span>.*?name=\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
        // Only this module's group is posted as rdBtnYes, and the other module's group is not
        // posted at all. The save must then store a sign-off row for the Yes module only.
        await browser.Post("btnUpdate", (group, "rdBtnYes"));
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TSMSignOff WHERE TSMId = '000000000000001' AND ModuleId = @p0", signed)));
        Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TSMSignOff WHERE TSMId = '000000000000001' AND ModuleId = @p0", other)));
    }

    // A module that two other TSMs signed off is listed once, ticked No for this user.
    [Fact]
    public async Task TsmSignOffShowsOnlyTheUsersOwnSignOffs()
    {
        string module = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'MODULE', @p1, @p1)", module, "P046 Claims " + module);
        // Two statements in one command sign off the same module under two other TSM ids, and the
        // screen must not treat these as the admin's sign-offs.
        Run("INSERT INTO TSMSignOff (TSMId, ModuleId) VALUES ('P046 TSM A', @p0); INSERT INTO TSMSignOff (TSMId, ModuleId) VALUES ('P046 TSM B', @p0)", module);
        using var browser = await OpenScreen("60.000", "1461.000", "TSMSignOff.aspx");
        // Single proves the module's name appears once, so the other TSMs' rows add no extra rows
        // to the list.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(browser.Html, "P046 Claims " + module));
        // Newlines are replaced so the dot can cross them, and the tempered ((?!</tr>).)* stops at
        // the end of the module's row, so the checked No must be in that same row.
        Assert.Matches("P046 Claims " + module + "</span>((?!</tr>).)*value=\"rdBtnNo\" checked", browser.Html.Replace("\n", " "));
    }

    // The name of the check box whose label starts with the text.
    static string BoxOf(string html, string label) =>
        System.Text.RegularExpressions.Regex.Match(html, "name=\"([^\"]+)\"[^>]*/><label[^>]*>" + System.Text.RegularExpressions.Regex.Escape(label)).Groups[1].Value;

    [Fact]
    public async Task PremisesSelectionKeepsTheTickedLicenceTypes()
    {
        string on = NewId(), off = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'LICENCETYPE', @p1, @p1)", on, "P046 Bar " + on);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'LICENCETYPE', @p1, @p1)", off, "P046 Club " + off);
        using var browser = await OpenScreen("60.000", "1462.000", "PremisesSelection.aspx");
        // Only the Bar box is posted as on; an unticked box sends nothing.
        await browser.Post("btSave", (BoxOf(browser.Html, "P046 Bar " + on), "on"));
        // The setting holds the ticked id wrapped in single quotes.
        Assert.Equal("'" + on + "'", Scalar("SELECT Name FROM Settings WHERE Id = 'OFFLICENCE'"));
        // Reopening the page shows that the tick is read back from the saved setting, not carried
        // over from the post.
        var page = await browser.Open("PremisesSelection.aspx");
        Assert.Matches("checked=\"checked\" /><label[^>]*>P046 Bar " + on, page);
        Assert.DoesNotMatch("checked=\"checked\" /><label[^>]*>P046 Club " + off, page);
    }
}
