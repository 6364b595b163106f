/*
 * Opens two Masters screens from the admin's menu, Distributor Master and Customer Class 2, and
 * checks their search, export and edit links. Each test writes its rows with Run, then reaches the
 * screen through Screen. A search is posted with btnGo or btnSearch. Then the sheet that Export
 * links to and the file that Text returns must both contain the found row, and the row's postback
 * link must lead to the page that edits it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 095's Distributor Master and Customer Class 2, each opened from the menu (Masters, rows 1950 and 1951). No
// page in the build makes distributors or second-level customer classes, so the test writes them to the database stand-in.
public class Part095aTests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// Opens a new connection for every call, on the port in SQL_PORT or on 1433, and binds each
    /// (name, value) pair as a named parameter; a single call may run several statements separated
    /// by semicolons.
    /// </summary>
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// A random number of at least 1000000, zero-padded to 15 characters; 1234567, for example,
    /// gives 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Logs in as admin and opens a screen from the Masters tile on the menu.
    static async Task<Browser> Screen(string id, string url)
    {
        // The tile's button must answer with go() naming the expected page before that page is
        // opened, so a wrong menu row fails here rather than on the screen.
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task DistributorMasterFindsTheBranchsDistributorsInTheUsersAreas()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        // The admin is mapped to top, and the parent list of area reads top, then area, so area
        // counts among the admin's areas. The open distributor is on branch and the closed one is
        // on other, and both are in the same group.
        string top = NewId(), area = NewId(), open = NewId(), closed = NewId(), branch = NewId(), other = NewId(), group = NewId();
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO UserMaster (Id, Name, ERPCode, Telephone, IsActive) VALUES (@Open, @OpenName, 'E' + @Tag, '555', 1), (@Closed, @ClosedName, '', '', 0);" +
            " INSERT INTO DistributorMaster (Id, UserId, Alias, ContactPerson) VALUES (@Open, @Open, 'A' + @Tag, 'Ravi'), (@Closed, @Closed, 'C' + @Tag, '');" +
            " INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@Open, 'AREA', @Area), (@Closed, 'AREA', @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, BranchId, Branch, DistributorGroupId, DistributorGroup, IsActive) VALUES" +
            " (@Open, @OpenName, @Area, @Branch, '095 Branch ' + @Tag, @Group, '095 Group ' + @Tag, 1), (@Closed, @ClosedName, @Area, @Other, '095 Other ' + @Tag, @Group, '095 Group ' + @Tag, 0)",
            ("@U", Admin), ("@Top", top), ("@Area", area), ("@Open", open), ("@Closed", closed), ("@OpenName", "095 Dist " + tag), ("@ClosedName", "095 Shut " + tag),
            ("@Tag", tag), ("@Branch", branch), ("@Other", other), ("@Group", group));
        // The admin's mapping to top is removed in finally whether or not the assertions pass; the
        // other rows written above are left in place.
        try
        {
            using var browser = await Screen("1950.000", "DistributorMaster.aspx");
            // The branches and groups of the distributors in the user's areas fill the lists.
            Assert.Contains("<option value=\"" + branch + "\">095 Branch " + tag + "</option>", browser.Html);
            Assert.Contains("<option value=\"" + group + "\">095 Group " + tag + "</option>", browser.Html);
            // One branch: its distributor only, with its alias and ERP code.
            var page = await browser.Post("btnGo", ("ddlBranch", branch), ("ddlDistributorGroup", group), ("txtName", ""), ("txtAlias", ""));
            Assert.Contains(">095 Dist " + tag + "</a>", page);
            Assert.Contains("<td>A" + tag + "</td><td>E" + tag + "</td>", page);
            Assert.DoesNotContain("095 Shut " + tag, page);
            // Any branch, by name: the closed distributor shows, marked so.
            page = await browser.Post("btnGo", ("ddlBranch", "Select Branch"), ("ddlDistributorGroup", "Select Group"), ("txtName", tag), ("txtAlias", ""));
            Assert.Contains(">095 Shut " + tag + " (CLOSED)</a>", page);
            Assert.Contains(">095 Dist " + tag + "</a>", page);
            // Excel opens the sheet the page wrote, through its link; Text sends the list (the user's rights enable both).
            Assert.DoesNotContain("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"Export\"[^>]*>").Value);
            // Export's reply opens the written sheet through window.open; the path containing
            // _DistributorMaster_ is captured and downloaded to check that the closed distributor
            // is in it.
            var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_DistributorMaster_[^']*)'").Groups[1].Value;
            Assert.Contains("095 Shut " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
            Assert.Contains("095 Shut " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
            // A distributor's link opens its details.
            var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>095 Dist " + tag).Groups[1].Value;
            Assert.Contains("DistributorDetails.aspx?id=" + open, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        }
        finally
        {
            Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Top", top));
        }
    }

    [Fact]
    public async Task CustomerClass2FindsTheSecondLevelClassAndOpensItForEditing()
    {
        string id = NewId(), first = NewId(), alias = "095C" + Random.Shared.Next(100000, 1000000);
        // The first-level class is given the same alias, so the alias search must keep to
        // CUSTOMERCLASS2 and leave it out.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@I, 'CUSTOMERCLASS2', @N, @A), (@F, 'CUSTOMERCLASS', 'First level', @A)",
            ("@I", id), ("@N", "Class " + alias), ("@A", alias), ("@F", first));
        using var browser = await Screen("1951.000", "CustomerClass2.aspx");
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", alias));
        Assert.Contains(">Class " + alias + "</a>", page);
        Assert.DoesNotContain("First level", page);
        Assert.DoesNotContain("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"Export\"[^>]*>").Value);
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_CustomerClass2Master_[^']*)'").Groups[1].Value;
        Assert.Contains("Class " + alias, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        Assert.Contains("Class " + alias, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Class " + alias).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        // Following the class's link must lead to AddNew.aspx with the CUSTOMERCLASS2 group and
        // the class's id.
        Assert.Contains("AddNew.aspx?Group=CUSTOMERCLASS2&ID=" + id, page);
    }
}
