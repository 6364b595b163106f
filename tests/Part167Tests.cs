using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 167: Scheme Details (Transactions, 3720; SchemeDetails_TORNEVIO.aspx, opened in its add mode): a scheme with its dates,
// licence types and brands, saved by 164's CustomerClass.UpdateSchemeMasterTORNEVIO. The test makes the brand, its item and a
// licence type of one of the admin's customers.
public class Part167Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    // The page from the menu, with a new brand (and its item) and licence type of the test's in its trees and lists;
    // returns the form's fields that choose them.
    static async Task<(Browser, string Tag, (string, string)[] Choices)> OpenFromMenu()
    {
        int n = Random.Shared.Next(1000000, int.MaxValue / 2);
        string tag = n.ToString(), brand = tag.PadLeft(15, '0'), licence = (n + 1).ToString().PadLeft(15, '0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p2); INSERT INTO ItemMaster (Id, Name, BottlePerCase) VALUES (@p0, @p3, 12);" +
            "INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'BRAND', @p0); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p1, 'LICENCETYPE', @p4);" +
            "INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p1, 'LICENCETYPE', @p1); INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p1, '000000000000001')",
            brand, licence, "P167 Brand " + tag, "P167 Item " + tag, "P167 Licence " + tag);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeDetails_TORNEVIO.aspx?id=')", await browser.Post("Btn-3720.000"));
        var page = await browser.Open("SchemeDetails_TORNEVIO.aspx?id=");
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        return (browser, tag, new[] {
            (Box("name=\"(chkLicenceType\\$\\d+)\" value=\"" + licence + "\""), licence),
            (Box("name=\"(tvBrand_cs_[0-9_]+)\" type=\"checkbox\" /><a[^>]*>P167 Brand " + tag + "<"), "on"),
            (Box("name=\"(tvBrand_cs_[0-9_]+)\" type=\"checkbox\" /><a[^>]*>P167 Item " + tag + "<"), "on") });
    }

    [Fact]
    public async Task SaveKeepsTheSchemeWithItsLicenceTypeAndBrand()
    {
        var (browser, tag, choices) = await OpenFromMenu();
        using var _ = browser;
        var page = await browser.Post("btnAdd", new[] { ("txtName", "P167 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(choices).ToArray());
        Assert.Contains("<span id=\"lblMode\">P167 Scheme " + tag + "</span>", page);
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0 AND FromDate = '2026-03-01' AND ToDate = '2026-03-31'", "P167 Scheme " + tag);
        Assert.Equal("'" + (int.Parse(tag) + 1).ToString().PadLeft(15, '0') + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'LICENCETYPE'", id));
        Assert.Equal("'" + tag.PadLeft(15, '0') + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'BRAND'", id));
    }

    [Fact]
    public async Task SaveWithoutALicenceTypeOrBrandIsRefused()
    {
        var (browser, tag, _) = await OpenFromMenu();
        using var __ = browser;
        var page = await browser.Post("btnAdd", ("txtName", "P167 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"));
        Assert.Contains("<span id=\"lblErrorMsg\">Licence type,Party or Item is Not Selected</span>", page);
        Assert.Null(Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P167 Scheme " + tag));
    }
}
