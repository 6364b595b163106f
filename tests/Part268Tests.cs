using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 268: Scheme Details (pridaTia.SchemeDetails, Transactions 4450, SchemeDetails.aspx opened in its add mode): a scheme
// with its dates, its areas (each added lists the distributors under it and the brand tree), its items and distributors,
// saved in one transaction into SchemeMaster and SchemeDetails. The test makes an area, a distributor in it and an item.
public class Part268Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);
    static string Id15(int n) => n.ToString().PadLeft(15, '0');

    static async Task<(Browser, string Tag, string Area, string Distributor, string Item)> OpenFromMenu()
    {
        int n = Random.Shared.Next(1000000, int.MaxValue - 3);
        string tag = n.ToString(), area = Id15(n), distributor = Id15(n + 1), item = Id15(n + 2), brand = Id15(n + 3);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p4, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p1, @p5, @p0);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand, BPC) VALUES (@p2, @p6, @p3, @p7, 12)",
            area, distributor, item, brand, "P268 Area " + tag, "P268 Distributor " + tag, "P268 Item " + tag, "P268 Brand " + tag);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeDetails.aspx?id=')", await browser.Post("Btn-4450.000"));
        Assert.Contains("<span id=\"lblMode\">Add: New </span>", await browser.Open("SchemeDetails.aspx?id="));
        return (browser, tag, area, distributor, item);
    }

    [Fact]
    public async Task SaveKeepsTheSchemeWithItsAreaItemAndDistributor()
    {
        var (browser, tag, area, distributor, item) = await OpenFromMenu();
        using var _ = browser;
        var page = await browser.Post("btnAddArea", ("txtAreaName", "P268 Area " + tag), ("txtAreaID", area), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"),
            ("rblSchemeType", "1"), ("rblSchemeApplicable", "1"));
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        var choices = new[] {
            (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\""), distributor),
            (Box("name=\"(tvBrand_cs_[0-9_]+)\" type=\"checkbox\" /><a[^>]*>P268 Item " + tag + "<"), "on") };
        page = await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"),
            ("rblSchemeType", "1"), ("rblSchemeApplicable", "1"), ("rblSchemeBeneficiary", "1"), ("rblSchemeOnVoucherTPDate", "1"), ("rblAddClassificationType", "0") }.Concat(choices).ToArray());
        Assert.Contains("<span id=\"lblMode\">P268 Scheme " + tag + "</span>", page);
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0 AND FromDate = '2026-03-01' AND ToDate = '2026-03-31' AND SchemeArea = @p1", "P268 Scheme " + tag, area);
        Assert.NotNull(id);
        Assert.Equal("'" + item + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'ITEM'", id));
        Assert.Equal("'" + distributor + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'DISTRIBUTOR'", id));
    }

    [Fact]
    public async Task SaveWithoutAnAreaIsRefused()
    {
        var (browser, tag, _, _, _) = await OpenFromMenu();
        using var __ = browser;
        var page = await browser.Post("btnAdd", ("txtName", "P268 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"),
            ("rblSchemeType", "1"), ("rblSchemeApplicable", "1"), ("rblSchemeBeneficiary", "1"), ("rblSchemeOnVoucherTPDate", "1"), ("rblAddClassificationType", "0"));
        Assert.Contains("<span id=\"lblErrorMsg\">Please Select Scheme Area.</span>", page);
        Assert.Null(Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P268 Scheme " + tag));
    }
}
