using System;
using System.Threading.Tasks;
using Xunit;

// Part 254: ViewAreaTreeImage (pridaTia.ViewAreaTreeImage), the area tree popup. Part091Tests opens it from 007's Octroi
// Reimbursement Summary (one area, handed back as it is ticked); this test opens it as 180's UserDetails does
// (parentName=UserDetails: several areas ticked, handed back by its Add button). No built page makes areas or maps them
// to users, so the test writes its own to the database stand-in.
public class Part254Tests
{
    static string NumId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Run(string sql, params object[] values) => Db.Positional(sql, values);

    static void MakeArea(string id, string name, string parentId, string level, string parents)
    {
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parentId, level);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", id, name, parents);
    }

    [Fact]
    public async Task AreaTreeHandsTheTickedAreasBackTogetherOnAdd()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8), top = NumId(), zone = NumId(), north = NumId(), user = NumId();
        MakeArea(top, "254 Top " + tag, "", "0000000001", top + ",");
        MakeArea(zone, "254 Zone " + tag, top, "0000000002", zone + "," + top + ",");
        MakeArea(north, "254 North " + tag, zone, "0000000003", north + "," + zone + "," + top + ",");
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 2, 1, 0, @p3)", user, "254 User " + tag, "u254" + tag, zone);
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", user, zone);
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "u254" + tag), ("txtPassword", "pw"));

        // The root is the parent of the user's area; its Add button stays for this caller.
        var tree = await browser.Open("ViewAreaTreeImage.aspx?parentName=UserDetails&Id=");
        Assert.Contains("254 Top " + tag, tree);
        Assert.Contains("name=\"btnAdd\"", tree);
        Assert.Contains("254 Zone " + tag, await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0")));
        Assert.Contains("254 North " + tag, await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0_0")));

        var done = await browser.Post("btnAdd", ("tvCategories_cs_0_0", "on"), ("tvCategories_cs_0_0_0", "on"));
        Assert.Contains("toCheck();", done);
        Assert.Contains($"n.value = '254 Zone {tag},254 North {tag}'", done);
        Assert.Contains($"i.value = '{zone},{north}'", done);
    }
}
