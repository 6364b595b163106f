using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 091: ViewAreaTreeImage, the area tree popup that 007's Octroi Reimbursement Summary opens from its Area link.
// No built page makes areas or maps them to users, so the test writes its own to the database stand-in.
public class Part091Tests
{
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

    static string NumId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An area on its level under its parent, with its ancestors' list (its own id first, the top's last).
    static void MakeArea(SqlConnection conn, string id, string name, string parentId, string level, string parents)
    {
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
        Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parentId, level);
        Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", id, name, parents);
    }

    [Fact]
    public async Task AreaTreeShowsTheUsersAreasUnderTheirParentAndHandsTheCheckedOneBack()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8), top = NumId(), zone = NumId(), north = NumId(), user = NumId();
        using (var conn = Db())
        {
            MakeArea(conn, top, "091 Top " + tag, "", "0000000001", top + ",");
            MakeArea(conn, zone, "091 Zone " + tag, top, "0000000002", zone + "," + top + ",");
            MakeArea(conn, north, "091 North " + tag, zone, "0000000003", north + "," + zone + "," + top + ",");
            Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + global::Db.Pw + "', 2, 1, 0, @p3)", user, "091 User " + tag, "u091" + tag, zone);
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", user, zone);
            foreach (var screen in new[] { 35m, 1072m })
                Run(conn, "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@p0, @p1, 0)", screen, user);
        }
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "u091" + tag), ("txtPassword", "pw"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('OctroiReimbSummary.aspx')", await browser.Post("Btn-1072.000"));
        await browser.Open("OctroiReimbSummary.aspx");
        // The Area link opens the tree in a window of its own.
        var link = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "MyLnkButton")), "mywin.location.href='([^']*)'").Groups[1].Value;
        Assert.StartsWith("ViewAreaTreeImage.aspx?parentName=DistributorMaster", link);

        // The root is the parent of the user's area; expanding it lists the user's area, and that one the area under it.
        var tree = await browser.Open(link);
        Assert.Contains("091 Top " + tag, tree);
        Assert.DoesNotContain("091 Zone " + tag, tree);
        Assert.Contains("091 Zone " + tag, await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0")));
        Assert.Contains("091 North " + tag, await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0_0")));

        // Checking the area hands its name and id to the opener.
        var done = await browser.Post("none", ("tvCategories_cs_0_0_0", "on"));
        Assert.Contains("toCheck();", done);
        Assert.Contains($"n.value = '091 North {tag}'", done);
        Assert.Contains($"i.value = '{north}'", done);
    }
}
