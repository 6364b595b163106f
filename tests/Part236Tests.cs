using System;
using System.Threading.Tasks;
using Xunit;

// Part 236: Asset Master (pridaTia.AssetMaster, Masters 4222): the assets found by name, alias and type (the ASSETTYPE
// group of SubGroupMaster), each with its number and type. The test makes the type and two assets with their details.
public class Part236Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task GoFindsTheAssetsOfTheNameAndType()
    {
        string type = NewId(), cooler = NewId(), rack = NewId(), tag = "P236 " + type.TrimStart('0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETTYPE', @p1, @p1)", type, tag + " Visi");
        foreach (var (id, name) in new[] { (cooler, " Cooler"), (rack, " Rack") })
            Run("INSERT INTO AssetMaster (Id, AssetNo, AssetName, AssetAlias, AssetType, IsActive) VALUES (@p0, @p1, @p2, 'AL236', @p3, 1);" +
                " INSERT INTO AssetDetails (AssetId, AssetTypeID, ClassificationValue) VALUES (@p0, @p3, 'x')", id, "N" + id.Substring(9), tag + name, type);
        using var browser = await Browser.AdminOnScreen("10.000", "4222.000", "AssetMaster.aspx");
        Assert.Contains($"<option value=\"{type}\">{tag} Visi</option>", browser.Html);
        var page = await browser.Post("btnGo", ("txtAssetName", tag + " Coo"), ("txtAssetAlias", "AL2"), ("ddlAssetType", type));
        Assert.Contains($"<td>{cooler}</td><td>N{cooler.Substring(9)}</td><td>{tag} Cooler</td><td>AL236</td><td>{tag} Visi</td>", page);
        Assert.DoesNotContain(tag + " Rack", page);
    }
}
