using System;
using System.Threading.Tasks;
using Xunit;

// Part 183's Asset Vendor Master (pridaTia), opened from the menu (Masters, row 1140, which came with 014's copy):
// the asset vendors found by name and alias. The test writes the vendors to the database stand-in.
public class Part183Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task AssetVendorMasterFindsTheVendorsByNameAndAlias()
    {
        var tag = "183V" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
        Run("INSERT INTO AssetVendorMaster (Id, VendorName, VendorAlias) VALUES (@Id, @Name, 'ALPHA')", ("@Id", NewId()), ("@Name", tag + " One"));
        Run("INSERT INTO AssetVendorMaster (Id, VendorName, VendorAlias) VALUES (@Id, @Name, 'BETA')", ("@Id", NewId()), ("@Name", tag + " Two"));
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('AssetVendorMaster.aspx')", await browser.Post("Btn-1140.000"));
        await browser.Open("AssetVendorMaster.aspx");
        var page = await browser.Post("btSearch", ("txtVendorName", tag));
        Assert.Contains(tag + " One", page);
        Assert.Contains(tag + " Two", page);
        page = await browser.Post("btSearch", ("txtVendorName", tag), ("txtVendorAlias", "ET"));
        Assert.DoesNotContain(tag + " One", page);
        Assert.Contains(tag + " Two", page);
    }
}
