/*
 * Drives four screens through the browser helper against rows that the tests insert. The
 * AdvancedOptions tests check that a group's tile opens its screen, that Back climbs to the main
 * menu, and that a recent-marker query string opens a group directly. The SampleDataShip test
 * seeds a brand, two items and five purchases, so each distributor's March totals can be worked
 * out by hand and compared on the page and in both exports. The ItemDetails tests build a product
 * hierarchy, a brand and each item group the form asks for, then add and edit an item and read
 * back the tables it writes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Part 249: AdvancedOptions (Reports 4310): the Reports group's screens as tiles, a screen's tile opening it and Back
// going up to the main menu's groups; SampleDataShip (Reports 4311): a brand's shipments (purchases) of a month, one row
// a distributor (SP_SampleDataShipment), shown and exported; ItemDetails (the item popup that 136's Item Master leads to
// through 090's Hierarchylevel, ItemDetails.aspx?ID=&HierarchyId=): a new item under the hierarchy's node with its brand
// and groups, saved in ItemMaster, ItemDetails, ITEMBPC and the company's PItemMaster, and no company refused.
public class Part249Tests
{
    /// <summary>
    /// Each tuple pairs a parameter name, written with its @ as in the SQL, with its value; the
    /// SELECT calls below treat the returned object as the query's single value.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Same 15-character zero-padded form as the other tests' ids, from a random number between
    /// 1,000,000 and int.MaxValue - 1.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task AdvancedOptionsShowsTheGroupsTilesAndOpensAScreen()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4310.000", "AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=1");
        Assert.Contains("name=\"Btn-4311.000\" value=\"Sample Shipment\"", browser.Html);
        Assert.Contains("name=\"Btn-1632.000\" value=\"Sample Depletion\"", browser.Html);
        // A tile is pressed by posting the button named Btn- plus the screen id; the answer
        // carries the go() call for that screen's page.
        Assert.Contains("go('SampleDataShip.aspx')", await browser.Post("Btn-4311.000"));
        // Back: up from Reports to the main menu, whose tiles are the groups.
        var page = await browser.Post("Button1");
        // At the main menu the Reports group is itself a tile, and its own screens' tiles are
        // gone.
        Assert.Contains("name=\"Btn-35.000\" value=\"Reports\"", page);
        Assert.DoesNotContain("Btn-4311.000", page);
    }

    [Fact]
    public async Task AdvancedOptionsOpensTheGroupOfARecentMarker()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4310.000", "AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=1");
        // The main menu opened with a recent marker naming the Reports group (..._35_) goes down to that group's tiles.
        var page = await browser.Open("AdvancedOptions.aspx?MenuId=1&Menu=Main+Menu&MainMenuId=0&DisplayRecent=NewWelcome_35_");
        // The group's Sample Shipment tile appears straight from the main-menu address, with no
        // tile pressed.
        Assert.Contains("name=\"Btn-4311.000\" value=\"Sample Shipment\"", page);
    }

    [Fact]
    public async Task SampleDataShipSumsTheBrandsShipmentsOfTheMonth()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        string brand = NewId(), itemA = NewId(), itemB = NewId(), distA = NewId(), distB = NewId();
        // The brand's Alias, not its Id, ties items to it: PItem.BrandAlias holds it, and the
        // page's brand list is posted with it as ddlBrand.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'BRAND', @N, @A)", ("@Id", brand), ("@N", "249 Brand " + tag), ("@A", "B249" + tag));
        // itemB carries another alias, so its purchase P3 must stay out of the brand's totals.
        Run("INSERT INTO PItem (ItemId, Item, BrandAlias) VALUES (@A, 'I1', @B), (@C, 'I2', 'other')", ("@A", itemA), ("@B", "B249" + tag), ("@C", itemB));
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@A, @NA), (@B, @NB)", ("@A", distA), ("@NA", "249 Dealer A" + tag), ("@B", distB), ("@NB", "249 Dealer B" + tag));
        // Dealer A: 2 at 10 and 1 at 4 of the brand in March, 5 of another brand, 7 in April; dealer B: 3 at 5.
        Run("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity, PriceToStockiest) VALUES " +
            "(@A, 'P1', '2008-03-05', @IA, 2, 10), (@A, 'P2', '2008-03-31', @IA, 1, 4), (@A, 'P3', '2008-03-06', @IB, 5, 10), (@A, 'P4', '2008-04-01', @IA, 7, 10), (@B, 'P5', '2008-03-10', @IA, 3, 5)",
            ("@A", distA), ("@B", distB), ("@IA", itemA), ("@IB", itemB));
        // Only the brand row is removed afterwards; the items, distributors and purchases stay,
        // kept apart from other runs by their random ids.
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4311.000", "SampleDataShip.aspx");
            Assert.Contains("249 Brand " + tag, browser.Html);
            var page = await browser.Post("btnDisplay", ("ddlBrand", "B249" + tag), ("ddlbToDateMonth", "Mar"), ("ddlbToDateYear", "2008"));
            Assert.Contains("FOR THE MONTH OF Mar-2008", page);
            // Dealer A's March rows of the brand are P1 and P2: quantity 2 + 1 = 3, value 2 × 10 +
            // 1 × 4 = 24. P2 falls on 31 March, so the month's last day counts, while P4 on 1
            // April does not. The class [.0]* lets 3, 3.00 or 24.000 all match.
            Assert.Matches("<td>249 Dealer A" + tag + "</td><td[^>]*>3[.0]*</td><td[^>]*>24[.0]*</td>", page);
            // Dealer B has only P5: 3 at 5 gives quantity 3 and value 15.
            Assert.Matches("<td>249 Dealer B" + tag + "</td><td[^>]*>3[.0]*</td><td[^>]*>15[.0]*</td>", page);
            // Button2 answers with a file, and only Dealer B's presence in its text is checked.
            Assert.Contains("249 Dealer B" + tag, Browser.FileText(await browser.PostForFile("Button2")));
            // The text export writes every row, the first one too.
            var text = Browser.FileText(await browser.PostForFile("btnExportText", ("ddlBrand", "B249" + tag), ("ddlbToDateMonth", "Mar"), ("ddlbToDateYear", "2008")));
            // The text export is posted with the brand and month again, and each row comes out as
            // name, quantity and value joined by commas.
            Assert.Matches("249 Dealer A" + tag + ",3[.0]*,24[.0]*", text);
            Assert.Matches("249 Dealer B" + tag + ",3[.0]*,15[.0]*", text);
        }
        finally
        {
            // The finally block runs whether or not an assertion failed, so the brand row is
            // removed either way.
            Run("DELETE FROM SubGroupMaster WHERE Id = @Id", ("@Id", brand));
        }
    }
    [Fact]
    public async Task ItemDetailsAddsAnItemUnderTheHierarchysBrand()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), root = NewId(), company = NewId(), brandNode = NewId(), brand = NewId(), owner = NewId();
        // Root, company and brand node are PRODUCTHIERARCHY rows, and only the brand node gets an
        // alias that differs from its name; the BRAND row is the brand the new item is given.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@R, 'PRODUCTHIERARCHY', 'Root', 'Root'), (@C, 'PRODUCTHIERARCHY', @CN, @CN), (@BN, 'PRODUCTHIERARCHY', @BNN, @BNA), (@B, 'BRAND', @BB, @BA)",
            ("@R", root), ("@C", company), ("@CN", "249 Company " + tag), ("@BN", brandNode), ("@BNN", "249 Node " + tag), ("@BNA", "N" + tag), ("@B", brand), ("@BB", "249 Brand " + tag), ("@BA", "B" + tag));
        // one of each other group that the form asks for
        var groups = new[] { "FLAVOUR", "ITEMSIZE", "ITEMTYPE", "ITEMCLASS", "ITEMGROUP", "ITEMSUBGROUP" }.Select(g => (Group: g, Id: NewId())).ToArray();
        // Each of the six groups gets one row, whose id is posted for the matching drop-down below
        // in the same order: FLAVOUR to ddlFlavour, ITEMSIZE to ddlItemSize, and so on.
        foreach (var g in groups)
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@I, @G, @N, @N)", ("@I", g.Id), ("@G", g.Group), ("@N", "249 " + g.Group + " " + tag));
        // The company sits under the root at level 1 and the brand node under the company at level
        // 3; the popup is later opened on the brand node.
        Run("INSERT INTO ProductHierarchy (ChildId, ParentId, LevelId) VALUES (@C, @R, 1), (@BN, @C, 3)", ("@C", company), ("@R", root), ("@BN", brandNode));
        // This owner is posted as ddlCompany, but only on the second save; the first save goes
        // without it.
        Run("INSERT INTO CompanyMaster (Id, Name, IsCompetitor) VALUES (@O, @N, 0)", ("@O", owner), ("@N", "249 Owner " + tag));
        // the case unit, that the form asks the bottles a case for
        Run("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (24901, '249Case', 1, 'PITEM.BPC')");
        try
        {
            // ItemMaster is opened first to confirm its link to the hierarchy page; the popup then
            // gets an empty ID and the brand node as HierarchyId, so it makes a new item.
            using var browser = await Browser.AdminOnScreen("10.000", "3364.000", "ItemMaster.aspx");
            Assert.Contains("href=\"Hierarchylevel.aspx\"", browser.Html);
            var page = await browser.Open("ItemDetails.aspx?ID=&HierarchyId=" + brandNode);
            Assert.Contains("249 Brand " + tag + "</option>", page);
            (string, string)[] form = { ("txtName", "249 Item " + tag), ("txtAlias", "I" + tag), ("txtVolume", "750"), ("txtBPCase", "12"), ("txtshcemeBPC", "12"), ("ddlBrand", brand), ("chkActive", "on"),
                ("ddlFlavour", groups[0].Id), ("ddlItemSize", groups[1].Id), ("ddlItemType", groups[2].Id), ("ddlItemClass", groups[3].Id), ("ddlItemGroup", groups[4].Id), ("ddlItemSubGroup", groups[5].Id) };
            // Without ddlCompany the save is refused with a message, and the same form with the
            // company added is then accepted.
            Assert.Contains("Please select Company", await browser.Post("btnUpdate", form));
            page = await browser.Post("btnUpdate", form.Append(("ddlCompany", owner)).ToArray());
            Assert.Contains("self.window.close()", page);
            // The new item's id is found by its unique alias and drives every read below.
            var id = Run("SELECT Id FROM ItemMaster WHERE Alias = @A", ("@A", "I" + tag)).ToString();
            Assert.Equal("249 Item " + tag, Run("SELECT Name FROM ItemMaster WHERE Id = @I", ("@I", id)));
            // The item is placed on the brand node it was opened under.
            Assert.Equal(brandNode, Run("SELECT HierarchyID FROM ItemMaster WHERE Id = @I", ("@I", id)));
            Assert.Equal(brand, Run("SELECT SubGroupId FROM ItemDetails WHERE ItemId = @I AND GroupId = 'BRAND'", ("@I", id)));
            // The bottles per case posted as txtBPCase, 12, is stored in ITEMBPC at level 1.
            Assert.Equal(12.0, Convert.ToDouble(Run("SELECT BPC FROM ITEMBPC WHERE ItemId = @I AND LevelId = 1", ("@I", id))));
            // PItemMaster is read by item and brand together.
            Assert.Equal("249 Item " + tag, Run("SELECT Item FROM PItemMaster WHERE ItemId = @I AND BrandId = @B", ("@I", id), ("@B", brand)));
            // posted: PItem takes PItemMaster's columns in their order
            Assert.Equal("I" + tag + "|750|12|" + groups[0].Id, Run("SELECT ItemAlias + '|' + CAST(CAST(Volume AS int) AS varchar) + '|' + CAST(BPC AS varchar) + '|' + FlavourId FROM PItem WHERE ItemId = @I AND BrandId = @B", ("@I", id), ("@B", brand)));
            // Item Master's grid opens the item (ItemDetails.aspx?Id=); Update saves the new name and volume in each table
            page = await browser.Open("ItemDetails.aspx?Id=" + id);
            // Opened by Id, the form shows the saved name in its text box.
            Assert.Contains("value=\"249 Item " + tag + "\"", page);
            // txtName and txtVolume appear twice in the posted values, and the asserts below
            // expect the appended values, 249 Edited and 500, to be the ones saved.
            page = await browser.Post("btnUpdate", form.Append(("ddlCompany", owner)).Append(("txtName", "249 Edited " + tag)).Append(("txtVolume", "500")).ToArray());
            Assert.Contains("self.window.close()", page);
            Assert.Equal("249 Edited " + tag, Run("SELECT Name FROM ItemMaster WHERE Id = @I", ("@I", id)));
            // The edit reaches PItemMaster as well as ItemMaster.
            Assert.Equal("249 Edited " + tag + "|500", Run("SELECT Item + '|' + CAST(CAST(Volume AS int) AS varchar) FROM PItemMaster WHERE ItemId = @I", ("@I", id)));
            // PItem also carries the edited name and volume.
            Assert.Equal("249 Edited " + tag + "|500", Run("SELECT Item + '|' + CAST(CAST(Volume AS int) AS varchar) FROM PItem WHERE ItemId = @I", ("@I", id)));
        }
        finally
        {
            // The unit is removed whatever the outcome; the other rows stay, kept apart by their
            // random ids.
            Run("DELETE FROM UOMMaster WHERE Id = 24901");
        }
    }

    // Run on the shipped unit master (its one unit, Units): no second unit for the bottles a case to convert to.
    [Fact]
    public async Task ItemDetailsAddsAnItemWhenTheUnitMasterHoldsOneUnit()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), company = NewId(), brandNode = NewId(), brand = NewId(), owner = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@C, 'PRODUCTHIERARCHY', @CN, @CN), (@BN, 'PRODUCTHIERARCHY', @BNN, @BNN), (@B, 'BRAND', @BB, @BB)",
            ("@C", company), ("@CN", "249U Company " + tag), ("@BN", brandNode), ("@BNN", "249U Node " + tag), ("@B", brand), ("@BB", "249U Brand " + tag));
        // No root row is made here: the company has no parent, and only the brand node is placed
        // under it at level 3.
        Run("INSERT INTO ProductHierarchy (ChildId, ParentId, LevelId) VALUES (@BN, @C, 3); INSERT INTO CompanyMaster (Id, Name, IsCompetitor) VALUES (@O, @N, 0)",
            ("@BN", brandNode), ("@C", company), ("@O", owner), ("@N", "249U Owner " + tag));
        var groups = new[] { "FLAVOUR", "ITEMSIZE", "ITEMTYPE", "ITEMCLASS", "ITEMGROUP", "ITEMSUBGROUP" }.Select(g => (Group: g, Id: NewId())).ToArray();
        foreach (var g in groups)
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@I, @G, @N, @N)", ("@I", g.Id), ("@G", g.Group), ("@N", "249U " + g.Group + " " + tag));
        using var browser = await Browser.AdminOnScreen("10.000", "3364.000", "ItemMaster.aspx");
        Assert.Contains("249U Brand " + tag + "</option>", await browser.Open("ItemDetails.aspx?ID=&HierarchyId=" + brandNode));
        // This form leaves out txtshcemeBPC, which the first test sends, and includes the company
        // from the start.
        var page = await browser.Post("btnUpdate", ("txtName", "249U Item " + tag), ("txtAlias", "U" + tag), ("txtVolume", "750"), ("txtBPCase", "12"), ("ddlBrand", brand), ("chkActive", "on"), ("ddlCompany", owner),
            ("ddlFlavour", groups[0].Id), ("ddlItemSize", groups[1].Id), ("ddlItemType", groups[2].Id), ("ddlItemClass", groups[3].Id), ("ddlItemGroup", groups[4].Id), ("ddlItemSubGroup", groups[5].Id));
        Assert.Contains("self.window.close()", page);
        // Success is read from ItemMaster by the item's alias.
        Assert.Equal("249U Item " + tag, Run("SELECT Name FROM ItemMaster WHERE Alias = @A", ("@A", "U" + tag)));
    }
}
