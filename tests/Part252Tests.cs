using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 252: areatreeview (the menu's Area Tree View, Masters 4270): the user's own area as the root, the areas under it
// when it is expanded. No built page makes areas, so the test writes its own to the database stand-in.
public class Part252Tests
{
    static string NumId() => Random.Shared.Next(100_000_000, 1_000_000_000).ToString().PadLeft(15, '0');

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

    static void MakeArea(SqlConnection conn, string id, string name, string parentId, string levelId)
    {
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
        Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parentId, levelId);
    }

    [Fact]
    public async Task AreaTreeViewShowsTheUsersAreaAndTheAreasUnderIt()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant(), zone = NumId(), north = NumId(), user = NumId();
        using (var conn = Db())
        {
            MakeArea(conn, zone, "252 Zone " + tag, "", "1");
            MakeArea(conn, north, "252 North " + tag, zone, "2");
            Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + global::Db.Pw + "', 2, 1, 0, @p3)", user, "252 User " + tag, "u" + tag, zone);
            foreach (var screen in new[] { 10m, 4270m })
                Run(conn, "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@p0, @p1, 0)", screen, user);
        }
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "u" + tag), ("txtPassword", "pw"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('areatreeview.aspx')", await browser.Post("Btn-4270.000"));
        var tree = await browser.Open("areatreeview.aspx");
        Assert.Contains("252 Zone " + tag, tree);
        Assert.DoesNotContain("252 North " + tag, tree);
        // The area's expand link (Mono's TreeView names the node by its index path) lists the areas under it.
        Assert.Contains("252 North " + tag, await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0")));
        // Checking the child area keeps it and runs the page's toCheck().
        Assert.Contains("toCheck();", await browser.Post("none", ("tvCategories_cs_0_0", "on")));
    }
}
