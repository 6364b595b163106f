using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 105: Asset Type Classification Mapping (Masters, 2050): the classifications mapped to each asset type, and their
// removal. No page in the build makes asset types, classifications or assets, so the tests write them; the mappings are
// made through 056's Asset Type Classification screen (Masters, 1070).
public class Part105Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> OpenFromMenu(string tile, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        await browser.Open(url);
        return browser;
    }

    // An asset type with two classifications mapped to it on the Asset Type Classification screen; returns their ids.
    static async Task<(string Type, string First, string Second)> Mapped(string tag)
    {
        string type = NewId(), first = NewId(), second = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETTYPE', @p1, @p1), (@p2, 'ASSETCLASSIFICATION', @p3, @p3), (@p4, 'ASSETCLASSIFICATION', @p5, @p5)",
            type, "105 Cooler " + tag, first, "105 A Capacity " + tag, second, "105 B Make " + tag);
        // One pair a save: the screen's save opens its connection again for a second pending pair, which fails.
        foreach (var cls in new[] { first, second })
        {
            using var browser = await OpenFromMenu("1070.000", "AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAssetType"), ("ddlAssetType", type));
            await browser.Post("btnAddNew", ("ddlAssetType", type), ("ddlClassification", cls));
            Assert.Contains("window.close()", await browser.Post("btAdd"));
        }
        return (type, first, second);
    }

    static string Row(string tag, string type, string cls, string name) =>
        $"<td>{type}</td><td>105 Cooler {tag}</td><td>{cls}</td><td>{name} {tag}</td>";

    // The search lists the type's classifications by name; Delete on the first removes that mapping alone.
    [Fact]
    public async Task MappingListsATypesClassificationsAndRemovesOne()
    {
        var tag = NewId().Substring(8);
        var (type, first, second) = await Mapped(tag);
        using var browser = await OpenFromMenu("2050.000", "AssetTypeClassificationMapping.aspx");
        Assert.Contains($"<option value=\"{type}\">105 Cooler {tag}</option>", browser.Html);
        var page = await browser.Post("btSearch", ("ddlAssetType", type));
        Assert.Matches(Regex.Escape(Row(tag, type, first, "105 A Capacity")) + "[\\s\\S]*" + Regex.Escape(Row(tag, type, second, "105 B Make")), page);
        var delete = Regex.Match(page, "__doPostBack\\(&#39;(dgBrand\\$[^&]+)&#39;|__doPostBack\\('(dgBrand\\$[^']+)'");
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", delete.Groups[1].Value + delete.Groups[2].Value), ("ddlAssetType", type));
        Assert.DoesNotContain(Row(tag, type, first, "105 A Capacity"), page);
        Assert.Contains(Row(tag, type, second, "105 B Make"), page);
        Assert.Equal(1, Run("SELECT COUNT(*) FROM AssetTypeClassificationMapping WHERE AssetTypeId = @p0", type));
    }

    // A type whose assets are allocated keeps its mappings.
    [Fact]
    public async Task MappingOfATypeWithAllocatedAssetsIsKept()
    {
        var tag = NewId().Substring(8);
        var (type, first, _) = await Mapped(tag);
        string asset = NewId();
        Run("INSERT INTO AssetMaster (Id, AssetType, AssetName, IsActive) VALUES (@p0, @p1, @p2, 1); INSERT INTO AssetAllocation (AssetId, AllocatedToId, AllocatedFromDate) VALUES (@p0, '000000000000001', GETDATE())",
            asset, type, "105 Asset " + tag);
        using var browser = await OpenFromMenu("2050.000", "AssetTypeClassificationMapping.aspx");
        var page = await browser.Post("btSearch", ("ddlAssetType", type));
        var delete = Regex.Match(page, "__doPostBack\\(&#39;(dgBrand\\$[^&]+)&#39;|__doPostBack\\('(dgBrand\\$[^']+)'");
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", delete.Groups[1].Value + delete.Groups[2].Value), ("ddlAssetType", type));
        Assert.Contains("Allocatted asset", page);
        Assert.Contains(Row(tag, type, first, "105 A Capacity"), page);
        Assert.Equal(2, Run("SELECT COUNT(*) FROM AssetTypeClassificationMapping WHERE AssetTypeId = @p0", type));
    }
}
