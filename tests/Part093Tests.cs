using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 093: Item Link (Linking; 212_part's ItemLink, the fuller copy of 093's), the distributors' items new and linked
// to the company's items. No page in the build makes distributors or their items, so the test writes its own to the
// database stand-in: two distributors of the admin's, each with an unlinked item and one linked to a company item.
public class Part093Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task ListsADistributorsNewAndLinkedItems()
    {
        string area = NewId(), dist = NewId(), other = NewId(), item = NewId();
        var tag = "P093" + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + "Area", area + ",");
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, tag + "Soap");
        foreach (var d in new[] { dist, other })
        {
            Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", d, tag + "Dist" + d);
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, UserId, AreaId, IsActive) VALUES (@p0, @p1, @p0, @p2, 1)", d, tag + "Dist" + d, area);
            Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', @p1)", d, Admin);
            Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, NULL)", d, "N" + d, tag + "New" + d);
            Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, @p3)", d, "L" + d, tag + "Linked" + d, item);
        }

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-20.000");
        Assert.Contains("go('ItemLink.aspx')", await browser.Post("Btn-1930.000"));
        var page = await browser.Open("ItemLink.aspx");
        Assert.Contains($"<option value=\"{dist}\">", page);
        Assert.Contains("All Divisions", page);

        // New items of one distributor: its unlinked item alone.
        page = await browser.Post("btSearch", ("cmbDistributor", dist), ("rbnType", "New"));
        Assert.Matches("<td>N" + dist + "</td>\\s*<td>" + tag + "New" + dist + "</td>", page);
        Assert.DoesNotContain(tag + "Linked" + dist, page);
        Assert.DoesNotContain(tag + "New" + other, page);

        // Its linked items: each with the company item it is linked to.
        page = await browser.Post("btSearch", ("cmbDistributor", dist), ("rbnType", "Linked"));
        Assert.Matches("<td>L" + dist + "</td>\\s*<td>" + tag + "Linked" + dist + "</td>\\s*<td>" + tag + "Soap</td>", page);
        Assert.DoesNotContain(tag + "New" + dist, page);
        Assert.DoesNotContain(tag + "Linked" + other, page);
    }
    // A search with a region chosen (setting pdistributorstate: the distributor's RegionId) lists that region's items.
    [Fact]
    public async Task SearchWithARegionListsItsDistributorsNewItems()
    {
        string area = NewId(), dist = NewId(), region = NewId();
        var tag = "P093" + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + "Area", area + ",");
        Sql("INSERT INTO AreaLevelMaster (AreaId, RegionId, Region) VALUES (@p0, @p1, @p2)", area, region, "0 " + tag + "Region");
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", dist, tag + "Dist");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, UserId, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p0, @p2, @p3, 1)", dist, tag + "Dist", area, region);
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', @p1)", dist, Admin);
        Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, NULL)", dist, "N" + dist, tag + "New");

        using var browser = await Browser.AdminOnScreen("20.000", "1930.000", "ItemLink.aspx");
        Assert.Contains($"<option value=\"{region}\">", browser.Html);
        var page = await browser.Post("btSearch", ("ddlState", region), ("cmbDistributor", dist), ("rbnType", "New"));
        Assert.Matches("<td>N" + dist + "</td>\\s*<td>" + tag + "New</td>", page);
    }
}
