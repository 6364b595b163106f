using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 003: the Area Tree screen (admn_areatree.aspx), under Masters. No page in the build makes areas, so the
// test writes a small tree (a root with two children on a level of their own) to the database stand-in.
public class Part003Tests
{
    const string Admin = "000000000000001";

    // Ids as the program makes them (digits, a number that fits an int: pages compute max(Id) + 1).
    static string NewId(int length) => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(length, '0');

    static void Exec(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // An area: its SUBGROUPMASTER row, its place in AREATREE and its ancestors' list in AreaParentList.
    static void MakeArea(SqlConnection conn, string id, string name, string parentId, string levelId, string parents)
    {
        Exec(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
        Exec(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parentId, levelId);
        Exec(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", id, name, parents);
    }

    [Fact]
    public async Task SearchListsTheAreasUnderTheChosenParentWithTheirLevel()
    {
        string root = NewId(15), north = NewId(15), south = NewId(15), top = NewId(10), region = NewId(10);
        string prefix = "P003" + NewId(6);
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using (var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false"))
        {
            conn.Open();
            Exec(conn, "INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, 1)", top, prefix + " Zone");
            Exec(conn, "INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, 2)", region, prefix + " Region");
            Exec(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", root, prefix + " Country");
            Exec(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", root, prefix + " Country", root + ",");
            MakeArea(conn, north, prefix + " North", root, region, root + "," + north + ",");
            MakeArea(conn, south, prefix + " South", root, region, root + "," + south + ",");
            Exec(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, root);
        }

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('admn_areatree.aspx')", await browser.Post("Btn-1030.000"));
        var page = await browser.Open("admn_areatree.aspx");
        Assert.EndsWith("/admn_areatree.aspx", browser.Url.AbsolutePath);
        Assert.Contains("value=\"Area Tree\"", page);  // the AREA label, less its " :", and " Tree"
        Assert.Contains($"<option value=\"{root}\">{prefix} Country</option>", page);
        Assert.Contains($"<option value=\"{region}\">{prefix} Region</option>", page);

        var result = await browser.Post("btnSearch", ("txtName", prefix), ("ddlParent", root), ("ddlLevel", region));
        var rows = Regex.Matches(result, "<tr>(?:(?!</tr>).)*" + prefix + " (North|South)(?:(?!</tr>).)*</tr>", RegexOptions.Singleline);
        Assert.Equal(2, rows.Count);
        Assert.Equal("North", rows[0].Groups[1].Value);  // ordered by name
        foreach (Match row in rows)
        {
            Assert.Contains(prefix + " Region", row.Value);
            Assert.Contains(prefix + " Country", row.Value);
        }
        Assert.Contains("name=\"Export\"", result);  // the exports are offered once there are results
        // Export opens the list as a file beside the page; Text sends it.
        var file = Regex.Match(await browser.Post("Export"), @"window\.open\('([^']*_AreaMaster_[^']*\.xls)'").Groups[1].Value;
        Assert.Matches(prefix + " North(?:(?!</tr>).)*" + prefix + " Region", System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        Assert.Contains(prefix + " South", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }
}
