/*
 * Drives the Company Item Link popup through a signed-in browser and checks how linking or
 * relinking a purchase code moves its purchases. PopupForNewCode seeds a distributor, a supplier
 * link, a master item and an unlinked purchase. It then searches the list for New codes and opens
 * the popup from the code's link. The relink tests seed an already linked code with its
 * CompanyPurchases row instead. They switch the list to Linked codes before searching and then
 * post a different item. Each test compares the stored quantity with the old and new items' pack
 * sizes, as the trailing worked sums show.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 220: Company Item Link (220_part's generated page class CompanyItemLink, markup CompanyItemLink.aspx), the popup
// that the Link column of Company Purchases Item Link (Linking 1157) opens for a purchase code: a new code linked to a
// master item has its unlinked purchases moved into CompanyPurchases, their quantity put in the item's pack size.
public class Part220Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An unlinked purchase of 24 units at 12 a case under a new code; the popup opened from the code's Link.
    static async Task<(Browser, string, string)> PopupForNewCode()
    {
        string dist = NewId(), item = NewId(), erp = "E" + NewId(), supplier = "S" + NewId(), code = "C" + NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@D, '220 Stockist', @E)", ("@D", dist), ("@E", erp));
        // TargetId '7' is the value asserted later as CompanyPurchases.SupplierId, so the
        // purchase's supplier code is expected to resolve through this link.
        Run("INSERT INTO SupplierLink (Code, DistributorId, TargetId) VALUES (@S, @D, '7')", ("@S", supplier), ("@D", dist));
        // BPC 6 on the master item is the pack size the moved quantity is converted into.
        Run("INSERT INTO PItemMaster (ItemId, Item, BPC) VALUES (@I, '220 Master Soap', 6)", ("@I", item));
        Run("INSERT INTO CompanyItemLink (Code, Name) VALUES (@C, '220 Soap')", ("@C", code));
        // 24 units at BottlePerCase 12. The ERP code ties the purchase to the distributor seeded
        // above.
        Run("INSERT INTO UnlinkedCompanyPurchases (ItemCode, ItemName, ERPCode, SupplierCode, VoucherNumber, VoucherDate, PurchaseQuantity, FreeQuantity, BottlePerCase, LastEditDate) VALUES (@C, '220 Soap', @E, @S, 'V220', '2024-05-06', 24, 0, 12, '2024-05-06')",
            ("@C", code), ("@E", erp), ("@S", supplier));

        var browser = await Browser.AdminOnScreen("20.000", "1157.000", "CompanyPurchasesItemLink.aspx");
        var list = await browser.Post("btSearch", ("rbnType", "New"), ("txtCode", code));
        // HtmlDecode turns &amp; in the href back into &, so the popup opens with its whole query
        // string.
        var link = WebUtility.HtmlDecode(Regex.Match(list, "href=\"(CompanyItemLink\\.aspx\\?UniqueItemID=" + code + "[^\"]*)\"").Groups[1].Value);
        // An empty match means the search did not list the code, and the popup could not be
        // opened.
        Assert.NotEqual("", link);
        var popup = await browser.Open(link);
        Assert.Contains(code, popup);
        Assert.Contains("220 Soap", popup);
        return (browser, code, item);
    }

    [Fact]
    public async Task LinkingANewCodeMovesItsPurchasesInTheItemsPackSize()
    {
        var (browser, code, item) = await PopupForNewCode();
        using var _ = browser;
        // hdfItemid is the hidden field that carries the chosen item's id when Update posts.
        var result = await browser.Post("btUpdate", ("hdfItemid", item));
        // The success script clicks the opener page's btSearch to refresh its list.
        Assert.Contains("getElementById('btSearch').click()", result);
        Assert.Equal(item, Run("SELECT TargetId FROM CompanyItemLink WHERE Code = @C", ("@C", code)));
        // 24 units at 12 a case make 2 cases, and 2 cases of 6 make 12.
        Assert.Equal(12m, Convert.ToDecimal(Run("SELECT PurchaseQuantity FROM CompanyPurchases WHERE ItemCode = @C AND ItemId = @I", ("@C", code), ("@I", item))));  // 24 / 12 a case * 6
        Assert.Equal("7", Run("SELECT SupplierId FROM CompanyPurchases WHERE ItemCode = @C", ("@C", code)));
        // Once moved, the purchase no longer remains among the unlinked rows.
        Assert.Equal(0, Run("SELECT COUNT(*) FROM UnlinkedCompanyPurchases WHERE ItemCode = @C", ("@C", code)));
    }

    [Fact]
    public async Task LinkingWithoutAnItemIsRefused()
    {
        var (browser, code, _) = await PopupForNewCode();
        using var __ = browser;
        // \w+ accepts whatever single word sits between "select" and "for".
        Assert.Matches("Please select \\w+ for Linking", await browser.Post("btUpdate", ("hdfItemid", "")));
        // The link stays unset, which ADO.NET reports as DBNull.Value, not null.
        Assert.Equal(DBNull.Value, Run("SELECT TargetId FROM CompanyItemLink WHERE Code = @C", ("@C", code)));
    }

    // A code linked to an item of 12 a case is relinked to one of 6: its purchases follow, in the new pack size; the item
    // it is linked to already is refused.
    [Fact]
    public async Task RelinkingACodeMovesItsPurchasesToTheNewItem()
    {
        string dist = NewId(), old = NewId(), item = NewId(), code = "C" + NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@D, '220 Stockist', @E)", ("@D", dist), ("@E", "E" + code));
        // The old item is in both PItemMaster and PItem, while the new item is seeded only in
        // PItem.
        Run("INSERT INTO PItemMaster (ItemId, Item, BPC) VALUES (@O, '220 Old Soap', 12)", ("@O", old));
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@O, '220 Old Soap', 12), (@I, '220 New Soap', 6)", ("@O", old), ("@I", item));
        Run("INSERT INTO CompanyItemLink (Code, Name, TargetId, InsertedDate) VALUES (@C, '220 Soap', @O, '2024-05-06')", ("@C", code), ("@O", old));
        Run("INSERT INTO CompanyPurchases (DistributorId, ItemId, ItemCode, VoucherNumber, VoucherDate, PurchaseQuantity) VALUES (@D, @O, @C, 'V220', '2024-05-06', 24)", ("@D", dist), ("@O", old), ("@C", code));

        using var browser = await Browser.AdminOnScreen("20.000", "1157.000", "CompanyPurchasesItemLink.aspx");
        // Posting the radio list's second item (index 1) as the event target switches the page to
        // Linked codes before the search.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbnType$1"), ("rbnType", "Linked"));
        var list = await browser.Post("btSearch", ("rbnType", "Linked"), ("txtCode", code));
        await browser.Open(WebUtility.HtmlDecode(Regex.Match(list, "href=\"(CompanyItemLink\\.aspx\\?UniqueItemID=" + code + "[^\"]*)\"").Groups[1].Value));
        // browser.Html holds the page opened last, here the popup, which is expected to show the
        // currently linked item.
        Assert.Contains("220 Old Soap", browser.Html);
        // Posting the item the code is already linked to is refused, and the link is left as it
        // was.
        Assert.Matches("Please select \\w+ other than previous", await browser.Post("btUpdate", ("hdfItemid", old)));
        await browser.Post("btUpdate", ("hdfItemid", item));
        Assert.Equal(item, Run("SELECT TargetId FROM CompanyItemLink WHERE Code = @C", ("@C", code)));
        Assert.Equal(12m, Convert.ToDecimal(Run("SELECT PurchaseQuantity FROM CompanyPurchases WHERE ItemCode = @C AND ItemId = @I", ("@C", code), ("@I", item))));  // 24 / 12 * 6
    }

    // A code linked to an item whose pack size is 0 (counted as 1 a case) is relinked to one of 6: its purchases follow.
    [Fact]
    public async Task RelinkingACodeFromAnItemWithoutAPackSizeMovesItsPurchases()
    {
        string dist = NewId(), old = NewId(), item = NewId(), code = "C" + NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@D, '220 Stockist', @E)", ("@D", dist), ("@E", "E" + code));
        // BPC 0 is the case the quantity conversion must treat as a pack of one.
        Run("INSERT INTO PItemMaster (ItemId, Item, BPC) VALUES (@O, '220 Loose Soap', 0)", ("@O", old));
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@O, '220 Loose Soap', 0), (@I, '220 New Soap', 6)", ("@O", old), ("@I", item));
        Run("INSERT INTO CompanyItemLink (Code, Name, TargetId, InsertedDate) VALUES (@C, '220 Soap', @O, '2024-05-06')", ("@C", code), ("@O", old));
        Run("INSERT INTO CompanyPurchases (DistributorId, ItemId, ItemCode, VoucherNumber, VoucherDate, PurchaseQuantity) VALUES (@D, @O, @C, 'V220', '2024-05-06', 4)", ("@D", dist), ("@O", old), ("@C", code));

        using var browser = await Browser.AdminOnScreen("20.000", "1157.000", "CompanyPurchasesItemLink.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbnType$1"), ("rbnType", "Linked"));
        var list = await browser.Post("btSearch", ("rbnType", "Linked"), ("txtCode", code));
        await browser.Open(WebUtility.HtmlDecode(Regex.Match(list, "href=\"(CompanyItemLink\\.aspx\\?UniqueItemID=" + code + "[^\"]*)\"").Groups[1].Value));
        Assert.Contains("getElementById('btSearch').click()", await browser.Post("btUpdate", ("hdfItemid", item)));
        Assert.Equal(item, Run("SELECT TargetId FROM CompanyItemLink WHERE Code = @C", ("@C", code)));
        Assert.Equal(24m, Convert.ToDecimal(Run("SELECT PurchaseQuantity FROM CompanyPurchases WHERE ItemCode = @C AND ItemId = @I", ("@C", code), ("@I", item))));  // 4 / 1 * 6
    }

    // A code is relinked to an item whose pack size is 0 (counted as 1 a case): its purchases keep their quantity.
    [Fact]
    public async Task RelinkingACodeToAnItemWithoutAPackSizeKeepsItsPurchases()
    {
        string dist = NewId(), old = NewId(), item = NewId(), code = "C" + NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@D, '220 Stockist', @E)", ("@D", dist), ("@E", "E" + code));
        // The old pack of 1 leaves 4 units as 4 cases; the new item's 0 counts as 1, so 4 is kept.
        Run("INSERT INTO PItemMaster (ItemId, Item, BPC) VALUES (@O, '220 Old Soap', 1)", ("@O", old));
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@O, '220 Old Soap', 1), (@I, '220 Loose Soap', 0)", ("@O", old), ("@I", item));
        Run("INSERT INTO CompanyItemLink (Code, Name, TargetId, InsertedDate) VALUES (@C, '220 Soap', @O, '2024-05-06')", ("@C", code), ("@O", old));
        Run("INSERT INTO CompanyPurchases (DistributorId, ItemId, ItemCode, VoucherNumber, VoucherDate, PurchaseQuantity) VALUES (@D, @O, @C, 'V220', '2024-05-06', 4)", ("@D", dist), ("@O", old), ("@C", code));

        using var browser = await Browser.AdminOnScreen("20.000", "1157.000", "CompanyPurchasesItemLink.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbnType$1"), ("rbnType", "Linked"));
        var list = await browser.Post("btSearch", ("rbnType", "Linked"), ("txtCode", code));
        await browser.Open(WebUtility.HtmlDecode(Regex.Match(list, "href=\"(CompanyItemLink\\.aspx\\?UniqueItemID=" + code + "[^\"]*)\"").Groups[1].Value));
        Assert.Contains("getElementById('btSearch').click()", await browser.Post("btUpdate", ("hdfItemid", item)));
        Assert.Equal(4m, Convert.ToDecimal(Run("SELECT PurchaseQuantity FROM CompanyPurchases WHERE ItemCode = @C AND ItemId = @I", ("@C", code), ("@I", item))));  // 4 / 1 * 1
    }
}
