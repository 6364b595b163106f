/*
 * Checks the promotion popup opened from Promotion Master. OpenPopup seeds a distributor in the
 * admin's area, an item linked to it and a target item, then searches the master and opens the
 * popup from the item's code link. The tests add a target line with its ratio and save the dates,
 * then check the grid, the stored PromotionMaster and PromotionDetails rows and the refreshed
 * list. The refusal test checks the messages for an empty ratio and a ratio of zero.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 121: Product Promotion Details, the promotion popup of 006's Promotion Master (Masters, 1060): each listed item's
// code opens it with the item and its distributor. No built page makes distributors, items or item links, so the test
// writes them.
public class Part121Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A distributor in the admin's area with one linked item (its code the company's item id), and the item the
    // promotion gives; Promotion Master lists the item and opens the popup from its code.
    static async Task<(Browser Browser, string Dist, string Item, string Target)> OpenPopup()
    {
        string dist = NewId(), item = NewId(), target = NewId();
        // The distributor's id doubles as its area id; the area is its own parent and is mapped to
        // the admin.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@D, @D); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@A, @D)", ("@D", dist), ("@A", Admin));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, @N, @D)", ("@D", dist), ("@N", "121 Dist " + dist));
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@I, @N), (@T, @M)", ("@I", item), ("@N", "121 Soap " + item), ("@T", target), ("@M", "121 Free Towel " + target));
        // The link's Code is the item's id, so searching by code finds it, and its name, Soap, is
        // what the list shows.
        Run("INSERT INTO ItemLink (DistributorId, Code, Name) VALUES (@D, @I, 'Soap')", ("@D", dist), ("@I", item));
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('PromotionMaster.aspx')", await browser.Post("Btn-1060.000"));
        await browser.Open("PromotionMaster.aspx");
        var list = await browser.Post("btSearch", ("ddlDistributor", dist), ("txtCode", item));
        // Decoded because each & in the popup address arrives as &amp;.
        var popup = WebUtility.HtmlDecode(Regex.Match(list, @"window\.open\('(ProductPromotionDetails\.aspx\?[^']*)'").Groups[1].Value);
        // The distributor's name travels URL-encoded, with spaces as +.
        Assert.Equal($"ProductPromotionDetails.aspx?ID={item}&Distributor=121+Dist+{dist}", popup);
        await browser.Open(popup);
        return (browser, dist, item, target);
    }

    [Fact]
    public async Task SaveGivesTheItemItsPromotionDatesAndItems()
    {
        var (browser, dist, item, target) = await OpenPopup();
        using var _ = browser;
        Assert.Contains("121 Soap " + item, browser.Html);
        // hdfItemid carries the target's id, the hidden field a picker would fill; "on" ticks
        // add-to-sale.
        var page = await browser.Post("btSaveDetails", ("hdfItemid", target), ("txtItemCode", "121 Free Towel " + target), ("txtRatio", "2.5"), ("chkAddToSale", "on"));
        // The grid shows the ratio with any trailing decimals, then reverse-from-sale False and
        // add-to-sale True.
        Assert.Matches(@">" + target + "</td><td>121 Free Towel " + target + "</td><td>2.5\\d*</td><td>False</td><td>True</td>", page);
        page = await browser.Post("btnSave", ("txtFromDt", "01-Mar-2026"), ("txtToDt", "31-Mar-2026"));
        // Saving asks the opener to click its search button so the master list refreshes.
        Assert.Contains("window.opener.document.getElementById('btSearch').click()", page);

        // Exactly one detail row ties this target to the distributor's item with the posted ratio
        // and flags.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM PromotionDetails d JOIN PromotionMaster m ON m.ID = d.PromotionId " +
            "WHERE m.DistributorId = @D AND m.DistProductCode = @I AND d.TargetID = @T AND d.Ratio = 2.5 AND d.AddtoSales = 1 AND d.ReverseFromSale = 0", ("@D", dist), ("@I", item), ("@T", target))));
        await browser.Open("PromotionMaster.aspx");
        var list = await browser.Post("btSearch", ("ddlDistributor", dist), ("txtCode", item));
        // The list now shows the saved dates beside the item's link name.
        Assert.Matches(item + "</a></td><td>Soap</td><td>01-Mar-2026</td><td>31-Mar-2026</td>", list);
    }

    [Fact]
    public async Task AnItemWithoutRatioOrWithRatioZeroIsRefused()
    {
        var (browser, _, _, target) = await OpenPopup();
        using var __ = browser;
        // An empty ratio gets the missing-field message; a ratio of 0 gets the greater-than-zero
        // one.
        Assert.Contains("Please Enter Item Name and Ratio.", await browser.Post("btSaveDetails", ("hdfItemid", target), ("txtItemCode", "Towel"), ("txtRatio", "")));
        Assert.Contains("Ratio Must be greater than zero and decimal", await browser.Post("btSaveDetails", ("hdfItemid", target), ("txtItemCode", "Towel"), ("txtRatio", "0")));
    }
}
