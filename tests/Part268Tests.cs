using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 268: Scheme Details (pridaTia.SchemeDetails, Transactions 4450, SchemeDetails.aspx opened in its add mode): a scheme
// with its dates, its areas (each added lists the distributors under it), its items (the shipped brand tree, or as item
// classifications: the tree of SCHEMEITEMCLASSIFICATION 2, which this version adds) and its distributors, saved in one
// transaction into SchemeMaster and SchemeDetails. The test makes an area (named in SubGroupMaster, as areas are), a
// distributor in it, a major classification and a brand with two items, and sets SCHEMEITEMCLASSIFICATION for the runs that
// take the classification tree.
public class Part268Tests : IDisposable
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);
    static string Id15(int n) => n.ToString().PadLeft(15, '0');
    static readonly (string, string)[] Choices = { ("rblSchemeType", "2"), ("rblSchemeApplicable", "1"), ("rblSchemeBeneficiary", "1"), ("rblSchemeOnVoucherTPDate", "1"), ("rblAddClassificationType", "0") };

    readonly int n = Random.Shared.Next(1000000, int.MaxValue - 6);

    // The setting, and the test's area, distributor, classification, brand, items and scheme, taken out again (other pages
    // list them).
    public void Dispose() => Run("DELETE FROM Settings WHERE Id = 'SCHEMEITEMCLASSIFICATION'; DELETE FROM AreaParentList WHERE AreaId = @p0;" +
        "DELETE FROM PDistributor WHERE DistributorId = @p1; DELETE FROM SubGroupMaster WHERE Id IN (@p0, @p2, @p4);" +
        "DELETE FROM PItem WHERE BrandId = @p4;" +
        "DELETE FROM SchemeDetails WHERE SchemeId IN (SELECT Id FROM SchemeMaster WHERE Name = @p3); DELETE FROM SchemeMaster WHERE Name = @p3",
        Id15(n), Id15(n + 1), Id15(n + 2), "P268 Scheme " + n, Id15(n + 3));

    async Task<(Browser, string Tag, string Area, string Distributor, string Major)> OpenFromMenu(bool classificationTree = true)
    {
        string tag = n.ToString(), area = Id15(n), distributor = Id15(n + 1), major = Id15(n + 2);
        if (classificationTree)
            Run("DELETE FROM Settings WHERE Id = 'SCHEMEITEMCLASSIFICATION'; INSERT INTO Settings (Id, Name) VALUES ('SCHEMEITEMCLASSIFICATION', '2')");
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p3, @p0);" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p3);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p1, @p4, @p0);" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p2, 'MAJOR', @p5)",
            area, distributor, major, "P268 Area " + tag, "P268 Distributor " + tag, "P268 Major " + tag);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeDetails.aspx?id=')", await browser.Post("Btn-4450.000"));
        Assert.Contains("<span id=\"lblMode\">Add: New </span>", await browser.Open("SchemeDetails.aspx?id="));
        return (browser, tag, area, distributor, major);
    }

    [Fact]
    public async Task SaveKeepsTheSchemeWithItsAreaClassificationAndDistributor()
    {
        var (browser, tag, area, distributor, major) = await OpenFromMenu();
        using var _ = browser;
        var page = await browser.Post("btnAddArea", new[] { ("txtAreaName", "P268 Area " + tag), ("txtAreaID", area), ("ddlItemGroup", "MAJOR"),
            ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(Choices).ToArray());
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        page = await browser.Post("btnAddItemGroupValue", new[] { (Box("name=\"(chkItemGroup\\$\\d+)\"[^>]*value=\"" + major + "\""), major) }.Concat(Choices).ToArray());
        Assert.Contains("Major:P268 Major " + tag, page);
        page = await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\""), distributor) }.Concat(Choices).ToArray());
        Assert.Contains("<span id=\"lblMode\">P268 Scheme " + tag + "</span>", page);
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0 AND FromDate = '2026-03-01' AND ToDate = '2026-03-31' AND SchemeArea = @p1", "P268 Scheme " + tag, area);
        Assert.NotNull(id);
        Assert.Equal(major, Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'MAJOR' AND ParentId IS NULL", id));
        Assert.Equal("'" + distributor + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'DISTRIBUTOR'", id));
    }

    // Add under Child with no classification ticked is refused and keeps the classification already added.
    [Fact]
    public async Task ARefusedChildAddKeepsTheClassificationAlreadyAdded()
    {
        var (browser, tag, area, distributor, major) = await OpenFromMenu();
        using var _ = browser;
        var page = await browser.Post("btnAddArea", new[] { ("txtAreaName", "P268 Area " + tag), ("txtAreaID", area), ("ddlItemGroup", "MAJOR"),
            ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(Choices).ToArray());
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        var value = (Box("name=\"(chkItemGroup\\$\\d+)\"[^>]*value=\"" + major + "\""), major);
        await browser.Post("btnAddItemGroupValue", new[] { value }.Concat(Choices).ToArray());
        page = await browser.Post("btnAddItemGroupValue", new[] { value }.Concat(Choices).Append(("rblAddClassificationType", "1")).ToArray());
        Assert.Contains("Please select Classification to Add Sub Classification.", page);
        await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\""), distributor) }.Concat(Choices).ToArray());
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P268 Scheme " + tag);
        Assert.Equal(major, Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'MAJOR'", id));
    }

    [Fact]
    public async Task SaveWithoutAnAreaIsRefused()
    {
        var (browser, tag, _, _, _) = await OpenFromMenu();
        using var __ = browser;
        var page = await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(Choices).ToArray());
        Assert.Contains("<span id=\"lblErrorMsg\">Please Select Scheme Area.</span>", page);
        Assert.Null(Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P268 Scheme " + tag));
    }

    // On the shipped brand tree (no SCHEMEITEMCLASSIFICATION), a saved scheme reopened from its id shows its name, area,
    // items and distributor again, and its edit saves. The tree lists every PItem row, one node a brand: rows with a brand's
    // name and no BrandId, which no item master writes (249's ItemDetails requires a brand, the import posts none) and other
    // parts' tests leave, would give the blank brand two names; they are made brandless, as the import writes them.
    [Fact]
    public async Task ASavedSchemeReopensWithItsAreaItemsAndDistributorAndSavesItsEdit()
    {
        string brand = Id15(n + 3), itemA = Id15(n + 4), itemB = Id15(n + 5);
        Run("UPDATE PItem SET Brand = NULL WHERE BrandId IS NULL; INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p2, @p4, @p0, @p1), (@p3, @p5, @p0, @p1)",
            brand, "P268 Brand " + n, itemA, itemB, "P268 Item A " + n, "P268 Item B " + n);
        var (browser, tag, area, distributor, _) = await OpenFromMenu(classificationTree: false);
        using var __ = browser;
        var page = await browser.Post("btnAddArea", new[] { ("txtAreaName", "P268 Area " + tag), ("txtAreaID", area),
            ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(Choices).ToArray());
        Match Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m; }
        Match Item(string name) => Box("name=\"(tvBrand_cs_[\\d_]+)\" type=\"checkbox\"( checked=\"checked\")? /><a [^>]*>" + name + "</a>");
        await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), (Item("P268 Item A " + tag).Groups[1].Value, "on"), (Item("P268 Item B " + tag).Groups[1].Value, "on"),
            (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\"").Groups[1].Value, distributor) }.Concat(Choices).ToArray());
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P268 Scheme " + tag);
        Assert.Equal("'" + itemA + "','" + itemB + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'ITEM'", id));

        page = await browser.Open("SchemeDetails.aspx?id=" + id);
        Assert.Contains("<span id=\"lblMode\">P268 Scheme " + tag + "</span>", page);
        Assert.Contains("<option value=\"" + area + "\">P268 Area " + tag + "</option>", page);
        Assert.True(Item("P268 Item A " + tag).Groups[2].Success && Item("P268 Item B " + tag).Groups[2].Success, "the scheme's items ticked");
        Assert.Matches("checked=\"checked\" value=\"" + distributor + "\"", page);

        await browser.Post("btnEditScheme");
        page = await browser.Post("btnAdd", ("lblToDt", "30-Mar-2026"));
        Assert.DoesNotContain("Please Select Scheme Area.", page);
        Assert.Equal(id, Run("SELECT Id FROM SchemeMaster WHERE Name = @p0 AND ToDate = '2026-03-30' AND SchemeArea = @p1", "P268 Scheme " + tag, area));
        Assert.Equal("'" + itemA + "','" + itemB + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'ITEM'", id));
        Assert.Equal("'" + distributor + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'DISTRIBUTOR'", id));

        // A scheme kept without its dates opens all the same: its area and distributor are shown.
        Run("UPDATE SchemeMaster SET FromDate = NULL, ToDate = NULL WHERE Id = @p0", id);
        page = await browser.Open("SchemeDetails.aspx?id=" + id);
        Assert.Contains("<option value=\"" + area + "\">P268 Area " + tag + "</option>", page);
        Assert.Matches("checked=\"checked\" value=\"" + distributor + "\"", page);
    }

    // Saving an edit of a scheme on the brand tree writes its items, and no CUSTOMER row of them.
    [Fact]
    public async Task AnEditedSchemeKeepsNoCustomerRowOfItsItems()
    {
        string brand = Id15(n + 3), itemA = Id15(n + 4);
        Run("UPDATE PItem SET Brand = NULL WHERE BrandId IS NULL; INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p2, @p3, @p0, @p1)", brand, "P268 Brand " + n, itemA, "P268 Item A " + n);
        var (browser, tag, area, distributor, _) = await OpenFromMenu(classificationTree: false);
        using var __ = browser;
        var page = await browser.Post("btnAddArea", new[] { ("txtAreaName", "P268 Area " + tag), ("txtAreaID", area),
            ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(Choices).ToArray());
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        await browser.Post("btnAdd", new[] { ("txtName", "P268 Scheme " + tag), (Box("name=\"(tvBrand_cs_[\\d_]+)\" type=\"checkbox\" /><a [^>]*>P268 Item A " + tag + "</a>"), "on"),
            (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\""), distributor) }.Concat(Choices).ToArray());
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P268 Scheme " + tag);
        await browser.Open("SchemeDetails.aspx?id=" + id);
        await browser.Post("btnEditScheme");
        await browser.Post("btnAdd", ("lblToDt", "30-Mar-2026"));
        Assert.Equal("'" + itemA + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'ITEM'", id));
        Assert.Null(Run("SELECT ControlValue FROM SchemeDetails WHERE ControlValue = @p0 AND ControlId = 'CUSTOMER'", "'" + itemA + "'"));
    }
}
