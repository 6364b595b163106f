/*
 * Drives three admin screens through the browser and checks what each shows and writes: the
 * outlets tied to a salesman under the admin, the link from a master-data item to a local item,
 * and the activation of an inactive user. Each test first writes its own rows to SalesDB with Run,
 * with ids from NumId and a random tag in every name so that runs don't collide. It then opens the
 * screen with Open and posts its form. Results are checked in the returned HTML, then read back
 * from SalesDB or from the JSON files kept under USERDATASERVICE_DATA.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 092: TsmTransactionScreen (Database/Data/ControlMaster.sql, 1920), the outlets of a salesman under the logged-in user;
// MDMItemLink (1921), a master-data item linked to the local item of its name; SelsalixMiniPlusUserActivationMaster
// (1922), a user below the admin activated here and in the mobile app's user service (stubs/userdataservice, which keeps
// what it is sent in USERDATASERVICE_DATA).
// No built page maps salesmen and outlets, so the test writes its own to the database stand-in.
public class Part092Tests
{
    /// <summary>
    /// Opens a new connection to SalesDB on the local host, on the port in SQL_PORT or on 1433 when
    /// that variable isn't set; the caller disposes it.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static void Run(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// A random number of at least 1000000, left-padded with zeros to 15 characters, the width of
    /// the ids these tables hold; 1234567, for example, becomes 000000001234567.
    /// </summary>
    static string NumId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> Open(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    [Fact]
    public async Task TsmTransactionScreenListsTheSalesmansOutletsWithTheirAreaAndLicence()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8), salesman = NumId(), outlet = NumId(), other = NumId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p2, 'pw', 2, 1, 0)", salesman, "092 Salesman " + tag, "u092" + tag);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", salesman);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '12')", outlet, "092Star" + tag);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'South', 'CL', '7')", other, "092Moon" + tag);
            // Only the first outlet is tied to the salesman, so after Go the second must not be
            // listed.
            Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, '1', @p1)", outlet, salesman);
        }
        using var browser = await Open("45.000", "1920.000", "TsmTransactionScreen.aspx");
        Assert.Contains($"value=\"{salesman}\"", browser.Html);
        var page = await browser.Post("btnGo", ("ddlExecutive", salesman));
        // Each outlet row joins party, area, licence type and licence number with underscores, so
        // the text is 092Star plus the tag, then _North_FL_12.
        Assert.Contains($"092Star{tag}_North_FL_12", page);
        Assert.DoesNotContain("092Moon" + tag, page);
    }

    [Fact]
    public async Task MDMItemLinkLinksTheMasterItemToTheLocalItemOfItsName()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), mdm = "M" + tag, item = NumId(), name = "092Gin" + tag;
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO MDMItem (ID, NAME, Volume__c) VALUES (@p0, @p1, '750')", mdm, name);
            Run(conn, "INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1)", item, name);
        }
        using var browser = await Open("20.000", "1921.000", "MDMItemLink.aspx");
        // The MDMID query string picks the master item; the page must then show its name, its
        // Volume__c of 750 and the id of the local item of the same name.
        var page = await browser.Open("MDMItemLink.aspx?MDMID=" + mdm);
        Assert.Contains($"value=\"{name}\"", page);
        Assert.Contains(">750<", page);
        Assert.Contains($"value=\"{item}\"", page);
        Assert.Contains("btnSelectedRecord", await browser.Post("btUpdate"));
        using var check = Db();
        using var cmd = new SqlCommand("SELECT ItemId FROM SelsalixItemMDMIntegration WHERE MDMID = @p0", check);
        cmd.Parameters.AddWithValue("@p0", mdm);
        // The link is kept in SelsalixItemMDMIntegration under the MDMID, and its ItemId must be
        // the local item's.
        Assert.Equal(item, Convert.ToString(cmd.ExecuteScalar()));
    }

    [Fact]
    public async Task MDMItemLinkLinksTheTickedSoundexCandidate()
    {
        // Keeps at most six letters of a GUID, so each name is made of letters alone; the
        // candidate is the same name with Two added.
        string tag = new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(6).ToArray()), mdm = "M" + tag, item = NumId(), other = NumId();
        string name = "Qbdf" + tag, candidate = name + "Two";
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO MDMItem (ID, NAME, Volume__c) VALUES (@p0, @p1, '750')", mdm, name);
            Run(conn, "INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1), (@p2, @p3)", item, name, other, candidate);
        }
        using var browser = await Open("20.000", "1921.000", "MDMItemLink.aspx");
        var page = await browser.Open("MDMItemLink.aspx?MDMID=" + mdm);
        // Captures the name of the checkbox whose label is the candidate; an empty match means the
        // candidate wasn't listed, and the next line rejects that case.
        var box = Regex.Match(page, "name=\"(CheckBoxList1\\$\\d+)\"[^>]*/?>\\s*<label[^>]*>" + candidate + "<").Groups[1].Value;
        Assert.NotEqual("", box);
        // Posts the ticked box with the other item's id as its value; the saved link must point at
        // that item and not at the item of the exact name.
        Assert.Contains("btnSelectedRecord", await browser.Post("btUpdate", (box, other)));
        using var check = Db();
        using var cmd = new SqlCommand("SELECT ItemId FROM SelsalixItemMDMIntegration WHERE MDMID = @p0", check);
        cmd.Parameters.AddWithValue("@p0", mdm);
        Assert.Equal(other, Convert.ToString(cmd.ExecuteScalar()));
    }

    [Fact]
    public async Task UserActivationActivatesAnInactiveLeadHereAndInTheAppsUserServices()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8), lead = NumId(), salesman = NumId();
        using (var conn = Db())
        {
            // The lead starts inactive, with IsActive 0, and the rep starts active, under the lead
            // in the organization tree.
            Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p2, 'pw', 2, 0, 0)", lead, "092 Lead " + tag, "l092" + tag);
            Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@p0, @p1, @p2, 'pw', 2, 1, 0)", salesman, "092 Rep " + tag, "r092" + tag);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", lead);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, lead);
        }
        using var browser = await Open("60.000", "1922.000", "SelsalixMiniPlusUserActivationMaster.aspx");
        Assert.Contains($"value=\"{salesman}\"", browser.Html);
        var page = await browser.Post("btnGo", ("ddlUserSelectionType", "3"));
        Assert.DoesNotContain(">092 Rep " + tag + "</label>", page);
        // Captures the checkbox whose name ends in $chkbox next to the lead's label; posting it as
        // on ticks the lead for the update.
        var box = Regex.Match(page, "name=\"([^\"]+\\$chkbox)\"[^>]*>\\s*<label[^>]*>092 Lead " + tag + "<").Groups[1].Value;
        Assert.Contains("Data updated successfully", await browser.Post("btnUpdate", (box, "on")));
        using (var check = Db())
        using (var cmd = new SqlCommand("SELECT IsActive FROM UserMaster WHERE Id = @p0", check))
        {
            cmd.Parameters.AddWithValue("@p0", lead);
            Assert.True(Convert.ToBoolean(cmd.ExecuteScalar()));
        }
        // Each of the two app folders holds one JSON file per user under SND, named by the user
        // id; both must show the lead active, with a parent of 1, the number that 000000000000001
        // stands for.
        foreach (var app in new[] { "ZMPUserData", "ZMPUserDataOnGo" })
        {
            var kept = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("USERDATASERVICE_DATA"), app, "SND", lead + ".json"));
            Assert.Contains("\"IsActive\":true", kept);
            Assert.Contains("\"UserParentId\":1", kept);
        }
    }

    [Fact]
    public async Task UserActivationRefusesAnUpdateWithNoUserChanged()
    {
        using var browser = await Open("60.000", "1922.000", "SelsalixMiniPlusUserActivationMaster.aspx");
        await browser.Post("btnGo", ("ddlUserSelectionType", "3"));  // the inactive users: none ticked, none changed
        Assert.Contains("Error occurred while updating data", await browser.Post("btnUpdate"));
    }
}
