/*
 * Drives two admin screens through a scripted Browser against a shared database: rows are written
 * directly with Run, the screen is opened and posted to, and the result is checked both in the
 * returned HTML and by reading tables back. The settings test maps the distributor's area to Admin
 * before opening the screen, since the dropdown is checked as soon as it loads. The promotion
 * tests share PromotionPopup, which seeds a distributor, an item and an ItemLink, then opens the
 * popup once without an ID and again on the link; each test then posts to that same browser
 * session.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 192: Distributor Settings Master (Masters 4071: the distributors' import settings, found by distributor and
// exported as text) and Promotion Details (Masters 4072: Promotion Master's popup for a linked item, opened with ?ID=
// the ItemLink row and &Distributor= its name: the promotion's dates and the items it gives). No built page makes
// distributors, their settings, items or item links, so the tests write them.
public class Part192Tests
{
    /// <summary>
    /// The user id that the settings test maps the new distributor's area to, so that the
    /// distributor can appear in the screen's list.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A 15-character id: a random number from 1,000,000 up, padded with leading zeros, so 1234567
    /// becomes 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task SettingsMasterFindsTheDistributorsImportSettingsAndExportsThemAsText()
    {
        // Substring(8) keeps the last seven characters of the id, so 000000001234567 gives the
        // name "192 Dist 1234567".
        string dist = NewId(), name = "192 Dist " + dist.Substring(8);
        // The area is made its own parent and mapped to Admin before the distributor is placed in
        // it, because the test expects the distributor listed as soon as the screen loads.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", dist, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId) VALUES (@p0, @p1, 'E192', @p0)", dist, name);
        // The grid is expected to show these values as True, 01-Apr-2026, dd/MM/yyyy and 3, in
        // that order.
        Run("INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, DiffCutOffDate, DateFormat, ModuleType, FileSequence) VALUES (@p0, 1, '2026-04-01', 'dd/MM/yyyy', 1, 3)", dist);
        using var browser = await Browser.AdminOnScreen("10.000", "4071.000", "DistributorSettingsMaster.aspx");
        Assert.Contains($"value=\"{dist}\">{name} (E192)</option>", browser.Html);
        // Posting Go with the distributor selected fills the grid, and the pattern requires the
        // name link followed by exactly these four cells.
        var page = await browser.Post("btnGo", ("ddlDistributor", dist));
        Assert.Matches($@">{name} \(E192\)</a>\s*</td><td>True</td><td>01-Apr-2026</td><td>dd/MM/yyyy</td><td>3</td>", page);
        // The Text export returns the file's bytes, which are decoded as UTF-8 before the title
        // and the distributor label are searched for.
        var text = Encoding.UTF8.GetString(await browser.PostForFile("Text", ("ddlDistributor", dist)));
        Assert.Contains("Distributor Settings Master", text);
        Assert.Contains(name + " (E192)", text);
    }

    // A distributor with one linked item, the item its promotion gives, and the popup opened on the link.
    static async Task<(Browser Browser, string Dist, string Target)> PromotionPopup()
    {
        string dist = NewId(), target = NewId(), name = "192 Dist " + dist.Substring(8);
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1)", dist, name);
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1)", target, "192 Free Towel " + target);
        Run("INSERT INTO ItemLink (DistributorId, Code, Name) VALUES (@p0, 'S192', 'Soap')", dist);
        // A fresh distributor has only this one ItemLink row, so the single ID read back is the
        // link's.
        string link = Convert.ToString(Run("SELECT ID FROM ItemLink WHERE DistributorId = @p0", dist));
        var browser = await Browser.AdminOnScreen("10.000", "4072.000", "PromotionDetails.aspx?ID=");
        // Opened with an empty ID, the popup shows its load error. The same browser is then
        // pointed at the real link.
        Assert.Contains("Data not found while loading page.", browser.Html);
        // The distributor name contains spaces, so it is escaped for the query string.
        var page = await browser.Open("PromotionDetails.aspx?ID=" + link + "&Distributor=" + Uri.EscapeDataString(name));
        Assert.Contains(">S192</span>", page);
        return (browser, dist, target);
    }

    [Fact]
    public async Task PromotionDetailsSavesTheLinkedItemsPromotionWithTheItemItGives()
    {
        var (browser, dist, target) = await PromotionPopup();
        // btSaveDetails adds a detail row for the item whose id travels in hdfItemid, with ratio 2
        // and Add To Sale ticked.
        var page = await browser.Post("btSaveDetails", ("hdfItemid", target), ("txtItemCode", "192 Free Towel " + target), ("txtRatio", "2"), ("chkAddToSale", "on"));
        Assert.Contains("192 Free Towel " + target, page);
        Assert.Contains("self.window.close()", await browser.Post("btnSave", ("txtFromDt", "01-Apr-2026"), ("txtToDt", "30-Apr-2026")));
        Assert.Equal("2026-04-30", Convert.ToDateTime(Run("SELECT ToDate FROM PromotionMaster WHERE DistributorId = @p0 AND DistProductCode = 'S192'", dist)).ToString("yyyy-MM-dd"));
        // The expected "2|1|0" traces the ratio cast to int, AddtoSales set by the ticked box, and
        // ReverseFromSale as 0 with no value posted for it.
        Assert.Equal("2|1|0", Run("SELECT CAST(CAST(d.Ratio AS int) AS varchar) + '|' + CAST(d.AddtoSales AS varchar) + '|' + CAST(d.ReverseFromSale AS varchar) FROM PromotionDetails d JOIN PromotionMaster m ON m.ID = d.PromotionId WHERE m.DistributorId = @p0 AND d.TargetID = @p1", dist, target));
    }

    [Fact]
    public async Task PromotionDetailsRefusesARatioBelowOne()
    {
        var (browser, _, target) = await PromotionPopup();
        var page = await browser.Post("btSaveDetails", ("hdfItemid", target), ("txtItemCode", "192 Free Towel " + target), ("txtRatio", "0"));
        Assert.Contains("Ratio Must be greater than zero", page);
        // With ratio 0, the error is shown and no grid cell with the item's name is rendered.
        Assert.DoesNotContain("<td>192 Free Towel", page);
    }
}
