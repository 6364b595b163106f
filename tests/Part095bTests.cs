/*
 * Opens three Masters screens from the admin's menu through Screen and checks Division's search
 * and export, Item Sequence's ordering and its refusals, and Focus Brand's saved items per area.
 * Rows are written and read back through Run, which passes named parameters to Db.Named; the
 * SELECTs below read their value from what it returns. Items gives each Item Sequence test two new
 * items at DisplayOrder 0, written to both ItemMaster and PItem. The refusal tests go from the
 * list to the details popup and back through the URLs each page returns, then read the message on
 * the reloaded list.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 095's Division (1955), Focus Brand (1956, FocusBrand.aspx?TableName=FocusBrand) and Item Sequence (1957),
// each opened from the Masters menu. The divisions, items and areas they read are written to the database stand-in.
public class Part095bTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Tag is a random number of at least 1000000, as text; Id15 pads one to 15 characters with
    /// zeros, so 1234567 gives 000000001234567.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();
    static string Id15() => Tag().PadLeft(15, '0');

    static async Task<Browser> Screen(string id, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task DivisionFindsTheDivisionByItsName()
    {
        string tag = Tag(), id = Id15();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'DIVISION', @Name, @Alias)", ("@Id", id), ("@Name", "095 Division " + tag), ("@Alias", "D" + tag));
        // A second division with the same tag but without Division in its name, so a search for
        // Division plus the tag must leave it out.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'DIVISION', @Name, 'X')", ("@Id", Id15()), ("@Name", "095 Other " + tag));
        using var browser = await Screen("1955.000", "Division.aspx");
        var page = await browser.Post("btSearch", ("txtDivision", "Division " + tag));
        Assert.Contains($">095 Division {tag}</a>", page);
        Assert.Contains($"<td>D{tag}</td>", page);
        Assert.DoesNotContain("095 Other " + tag, page);
        Assert.DoesNotContain("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"Export\"[^>]*>").Value);
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_DivisionMaster_[^']*)'").Groups[1].Value;
        Assert.Contains("095 Division " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        Assert.Contains("095 Division " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }

    // Two new items not yet placed (DisplayOrder 0), listed one after the other by name.
    static (string A, string B, string NameA, string NameB) Items()
    {
        string tag = Tag(), a = Id15(), b = Id15();
        foreach (var (id, name) in new[] { (a, "095 " + tag + " A"), (b, "095 " + tag + " B") })
        {
            // The alias is the name with its spaces removed.
            Run("INSERT INTO ItemMaster (Id, Name, DisplayOrder, Alias) VALUES (@Id, @Name, 0, @Alias)", ("@Id", id), ("@Name", name), ("@Alias", name.Replace(" ", "")));
            Run("INSERT INTO PItem (ItemId, Item) VALUES (@Id, @Name)", ("@Id", id), ("@Name", name));
        }
        return (a, b, "095 " + tag + " A", "095 " + tag + " B");
    }

    [Fact]
    public async Task ItemSequenceSavesTheItemMovedUp()
    {
        var (a, b, _, nameB) = Items();
        using var browser = await Screen("1957.000", "ItemSequence.aspx");
        Assert.Contains($"<option value=\"{b}\">{nameB} (0)</option>", browser.Html);
        // With B selected, moving it up must list B straight before A.
        var page = await browser.Post("btnRowsUP", ("lbItemSequence", b));
        Assert.Matches($"value=\"{b}\">{nameB} \\(0\\)</option>\\s*<option value=\"{a}\"", page);
        page = await browser.Post("btAdd", ("lbItemSequence", b));
        // After btAdd saves, B's stored order is read back, and A must come directly after it.
        int order = Convert.ToInt32(Run("SELECT DisplayOrder FROM ItemMaster WHERE Id = @Id", ("@Id", b)));
        Assert.Equal(order + 1, Convert.ToInt32(Run("SELECT DisplayOrder FROM ItemMaster WHERE Id = @Id", ("@Id", a))));
        Assert.Contains($"value=\"{b}\">{nameB} ({order})</option>", page);
        // The key: the order, padded, repeated three times, and as many of its last characters as the largest id has digits.
        int width = Convert.ToInt32(Run("SELECT LEN(MAX(CAST(Id AS int))) FROM ItemMaster"));
        // With order 3, for example, 000003 appears three times as 000003000003000003; with a
        // width of 10 the key keeps its last 10 characters, 0003000003, and the stored value is
        // {0003000003} followed by the name. Math.Max keeps the start at 0 when the width exceeds
        // the key's length.
        string key = string.Concat(Enumerable.Repeat("00000" + order, 3));
        Assert.Equal("{" + key.Substring(Math.Max(0, key.Length - width)) + "}" + nameB, Run("SELECT ItemSequence FROM PItem WHERE ItemId = @Id", ("@Id", b)));
    }

    [Fact]
    public async Task ItemSequenceRefusesAnOrderBeyondTheList()
    {
        var (_, b, _, _) = Items();
        using var browser = await Screen("1957.000", "ItemSequence.aspx");
        // btnUpdateDisp answers with a link to the details popup that carries B's current order,
        // 0, and its id.
        var page = await browser.Post("btnUpdateDisp", ("lbItemSequence", b));
        var popup = Regex.Match(page, "ItemSequenceDetails\\.aspx\\?DispOrder=0&itemId=" + b).Value;
        Assert.NotEmpty(popup);
        await browser.Open(popup);
        // Saving 99999 in the popup answers with a link back to the list with Reload=100 and the
        // old and new orders; opening that link shows the refusal.
        page = await browser.Post("btnUpdate", ("txtName", "99999"));
        var back = Regex.Match(page, "ItemSequence\\.aspx\\?Reload=100&oldDispOrder=0&newDispOrder=99999&itemId=" + b).Value;
        Assert.NotEmpty(back);
        page = await browser.Open(back);
        Assert.Contains("Display order should not greater than the number of Item level Sequences", page);
    }

    [Fact]
    public async Task ItemSequenceRefusesAZeroOrder()
    {
        var (_, b, _, _) = Items();
        using var browser = await Screen("1957.000", "ItemSequence.aspx");
        var page = await browser.Post("btnUpdateDisp", ("lbItemSequence", b));
        await browser.Open(Regex.Match(page, "ItemSequenceDetails\\.aspx\\?DispOrder=0&itemId=" + b).Value);
        // An order of 0 takes the same route back to the list and is refused with a different
        // message.
        page = await browser.Post("btnUpdate", ("txtName", "0"));
        page = await browser.Open(Regex.Match(page, "ItemSequence\\.aspx\\?Reload=100&oldDispOrder=0&newDispOrder=0&itemId=" + b).Value);
        Assert.Contains("Invalid display order", page);
    }

    [Fact]
    public async Task FocusBrandKeepsTheCheckedItemsOfTheArea()
    {
        string tag = Tag(), brand = Id15(), item = Id15(), area = Id15(), parent = Id15();
        // A two-level area: the parent at the top with an empty ParentId, and area below it.
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@P, '', '1', 0)", ("@P", parent));
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@A, @P, '2', 0)", ("@A", area), ("@P", parent));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias) VALUES (@I, @Name, @B, @Brand, @Brand)", ("@I", item), ("@Name", "095 Item " + tag), ("@B", brand), ("@Brand", "095 Brand " + tag));
        using var browser = await Screen("1956.000", "FocusBrand.aspx?TableName=FocusBrand");
        Assert.Contains("095 Brand " + tag, browser.Html);
        var page = await browser.Post("btnGo", ("txtAreaName", "095 Area"), ("txtAreaID", area));
        // The item's checkbox is the input just before the link that carries the item's name.
        var box = Regex.Match(page, "name=\"([^\"]+)\"[^>]*/?>\\s*<a[^>]*>095 Item " + tag + "<").Groups[1].Value;
        Assert.NotEmpty(box);
        await browser.Post("btnSave", ("txtAreaName", "095 Area"), ("txtAreaID", area), (box, "on"));
        // The saved row keeps the area's ancestors, its own id first and then its parent's, each
        // followed by a comma.
        Assert.Equal(area + "," + parent + ",", Run("SELECT AreaParents FROM FocusBrand WHERE ItemId = @I AND AreaId = @A", ("@I", item), ("@A", area)));
        page = await browser.Post("btnGo", ("txtAreaName", "095 Area"), ("txtAreaID", area));
        // Searching the same area again must show the saved item's box checked.
        Assert.Matches("name=\"" + Regex.Escape(box) + "\"[^>]*checked", page);
    }

    // The tree's root Brand box checked with the item: the item is kept all the same.
    [Fact]
    public async Task FocusBrandKeepsTheItemWhenTheRootIsCheckedToo()
    {
        string tag = Tag(), brand = Id15(), item = Id15(), area = Id15();
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@A, '', '1', 0)", ("@A", area));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias) VALUES (@I, @Name, @B, @Brand, @Brand)", ("@I", item), ("@Name", "095 Item " + tag), ("@B", brand), ("@Brand", "095 Brand " + tag));
        using var browser = await Screen("1956.000", "FocusBrand.aspx?TableName=FocusBrand");
        var page = await browser.Post("btnGo", ("txtAreaName", "095 Area"), ("txtAreaID", area));
        // The box of the Brand root is found the same way as the item's, by the link label that
        // follows it.
        var root = Regex.Match(page, "name=\"([^\"]+)\"[^>]*/?>\\s*<a[^>]*>Brand<").Groups[1].Value;
        var box = Regex.Match(page, "name=\"([^\"]+)\"[^>]*/?>\\s*<a[^>]*>095 Item " + tag + "<").Groups[1].Value;
        Assert.NotEmpty(root);
        await browser.Post("btnSave", ("txtAreaName", "095 Area"), ("txtAreaID", area), (root, "on"), (box, "on"));
        // Exactly one row is kept for the item in the area, even with the root ticked as well.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM FocusBrand WHERE ItemId = @I AND AreaId = @A", ("@I", item), ("@A", area))));
    }

    [Fact]
    public async Task FocusBrandAsksForAnArea()
    {
        using var browser = await Screen("1956.000", "FocusBrand.aspx?TableName=FocusBrand");
        // Go with an empty area name and id must answer with a prompt for an area.
        var page = await browser.Post("btnGo", ("txtAreaName", ""), ("txtAreaID", ""));
        Assert.Contains("Please select an Area", page);
    }
}
