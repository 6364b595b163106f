/*
 * Tests the scheme page with generation rates and the Multi Scheme Report. SchemeFromMenu writes a
 * brand, its item and a licence type tied to an admin customer, opens the scheme page in add mode
 * and returns the names of the checkboxes that choose them. The first test posts the scheme fields
 * to open AddGenerationRate and submits a rate. It then returns with Back to the saved scheme
 * page, saves, and reads SchemeMaster and SchemeDetails. The second test saves with no rate and
 * expects a refusal. The third writes a scheme, its slab and three sales, and checks the report's
 * distributor row.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 188, second half: Scheme Details with generation rates (Transactions 3970, SchemeDetailsBRINELIN.aspx opened in its
// add mode; its Generation Rate opens 110's AddGenerationRate for the chosen items, and Save keeps the scheme through 164's
// CustomerClass.UpdateSchemeMasterBRINELIN) and the Multi Scheme Report (Reports 3971, SchemeMulti.aspx: prScheme).
// (SalesAnalysisMetro is Part188Tests; ShelfAllocationDetails and SupplierDetails are 048's and 104's built copies.)
public class Part188bTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);
    /// <summary>
    /// Zero-pads to 15 characters, e.g. 42 gives "000000000000042".
    /// </summary>
    static string Id15(int n) => n.ToString().PadLeft(15, '0');

    // The scheme page from the menu, with a new brand, its item and a licence type of one of the admin's customers;
    // returns the form's fields that choose the licence type and the item.
    static async Task<(Browser, string Tag, string Item, (string, string)[] Choices)> SchemeFromMenu()
    {
        // Capping n at half of int.MaxValue keeps n + 1 and n + 2 from overflowing; the brand,
        // licence and item ids are consecutive.
        int n = Random.Shared.Next(1000000, int.MaxValue / 2);
        string tag = n.ToString(), brand = Id15(n), licence = Id15(n + 1), item = Id15(n + 2);
        // The licence id doubles as the customer id in CustomerDetails and
        // CustomerDivisionSalesman, which ties the licence type to a customer of the admin.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p2); INSERT INTO ItemMaster (Id, Name, BottlePerCase) VALUES (@p5, @p3, 12);" +
            "INSERT INTO PItem (ItemId, Item) VALUES (@p5, @p3); INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p5, 'BRAND', @p0);" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p1, 'LICENCETYPE', @p4);" +
            "INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p1, 'LICENCETYPE', @p1); INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p1, '000000000000001')",
            brand, licence, "P188 Brand " + tag, "P188 Item " + tag, "P188 Licence " + tag, item);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeDetailsBRINELIN.aspx?id=')", await browser.Post("Btn-3970.000"));
        var page = await browser.Open("SchemeDetailsBRINELIN.aspx?id=");
        // Returns the first group of the match; a missing match fails the test with the pattern as
        // the message.
        string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
        // Each choice pairs a field name with its posted value: the licence checkbox posts the
        // licence id, and the brand tree's item checkbox posts "on".
        return (browser, tag, item, new[] {
            (Box("name=\"(chkLicenceType\\$\\d+)\" value=\"" + licence + "\""), licence),
            (Box("name=\"(tvBrand_cs_[0-9_]+)\" type=\"checkbox\" /><a[^>]*>P188 Item " + tag + "<"), "on") });
    }

    [Fact]
    public async Task SaveKeepsTheSchemeWithItsItemsGenerationRate()
    {
        var (browser, tag, item, choices) = await SchemeFromMenu();
        using var _ = browser;
        // The same fields go to both btnAddRate and btnAdd; the dates are posted under lblFromDt
        // and lblToDt.
        var fields = new[] { ("txtName", "P188 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"), ("txtLiftQty", "10"), ("txtFreeQty", "0") }.Concat(choices).ToArray();
        var page = await browser.Post("btnAddRate", fields);
        Assert.Contains("window.open('AddGenerationRate.aspx'", page);
        // Keeps the page's URL and HTML so Back can return to it after the popup.
        Uri url = browser.Url; string html = page;

        page = await browser.Open("AddGenerationRate.aspx");
        Assert.Contains("P188 Item " + tag, page);
        // TextBox0 is the rate box of the one chosen item; submitting 7.5 must close the popup.
        Assert.Contains("self.window.close();", await browser.Post("btnSubmit", ("TextBox0", "7.5")));

        browser.Back(url, html);
        // The save posts only the scheme fields, yet the rate entered in the popup must reach
        // SchemeDetails.
        page = await browser.Post("btnAdd", fields);
        Assert.Contains("<span id=\"lblMode\">P188 Scheme " + tag + "</span>", page);
        var id = Run("SELECT Id FROM SchemeMaster WHERE Name = @p0 AND FromDate = '2026-03-01' AND ToDate = '2026-03-31'", "P188 Scheme " + tag);
        // ITEM and LICENCETYPE values are stored wrapped in single quotes; GENERATIONRATE is
        // stored as plain text.
        Assert.Equal("'" + item + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'ITEM'", id));
        Assert.Equal("7.5", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'GENERATIONRATE'", id));
        Assert.Equal("'" + Id15(int.Parse(tag) + 1) + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE SchemeId = @p0 AND ControlId = 'LICENCETYPE'", id));
    }

    [Fact]
    public async Task SaveWithoutAGenerationRateIsRefused()
    {
        var (browser, tag, _, choices) = await SchemeFromMenu();
        using var __ = browser;
        var page = await browser.Post("btnAdd", new[] { ("txtName", "P188 Scheme " + tag), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026"), ("txtLiftQty", "10"), ("txtFreeQty", "0") }.Concat(choices).ToArray());
        Assert.Contains("<span id=\"lblErrorMsg\">Please add generation rate</span>", page);
        // With no rate, no SchemeMaster row is written.
        Assert.Null(Run("SELECT Id FROM SchemeMaster WHERE Name = @p0", "P188 Scheme " + tag));
    }

    [Fact]
    public async Task MultiSchemeReportGivesTheChosenSchemesSalesByDistributor()
    {
        int n = Random.Shared.Next(100000000, int.MaxValue / 2);
        // n also serves as the scheme id (@p6), and the ids of distributor, area, item and the two
        // customers are n to n + 4.
        string tag = n.ToString(), dist = Id15(n), area = Id15(n + 1), item = Id15(n + 2), big = Id15(n + 3), small = Id15(n + 4);
        // The scheme's area is the new area mapped to the admin; its ITEM value is quoted as the
        // scheme page stores it; slab 1 lifts 10 and gives 2 free and a 'P' rate of 5.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p2, @p1); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, ERPCode) VALUES (@p0, @p2, @p1, @p0);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', '000000000000001');" +
            " INSERT INTO SchemeMaster (Id, Name, SchemeArea, FromDate, ToDate) VALUES (@p6, @p7, @p1, '2026-03-01', '2026-03-31');" +
            " INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p6, 'ITEM', @p8);" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, FreeItemId, FreeItemQuantity, DiscountType, DiscountRate) VALUES (@p6, 1, 10, @p3, 2, 'P', 5);" +
            " INSERT INTO PItem (ItemId, Item) VALUES (@p3, @p9); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p4, 'P188 Big'), (@p5, 'P188 Small');" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES" +
            " (@p0, '2026-03-05', @p4, @p3, 12, 2, 10), (@p0, '2026-03-06', @p5, @p3, 5, 0, 10), (@p0, '2026-04-01', @p4, @p3, 50, 0, 10)",
            dist, area, "P188 Dist " + tag, item, big, small, n, "P188 Scheme " + tag, "'" + item + "'", "P188 Rum " + tag);
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('SchemeMulti.aspx')", await browser.Post("Btn-3971.000"));
        var page = await browser.Open("SchemeMulti.aspx");
        // Captures the checkbox's name and its scheme-id value, both posted to tick it.
        var box = Regex.Match(page, "name=\"(chkMultiScheme\\$\\d+)\" value=\"(\\d+)\" /><label[^>]*>P188 Scheme " + tag + "<");
        Assert.True(box.Success);
        // March gives 12 + 5 = 17 sold by two customers, one of them on slab 1; 5 % of 12 × 10 is
        // 6.00.
        page = await browser.Post("btnDisplay", (box.Groups[1].Value, box.Groups[2].Value));
        // Big bought 12 (slab 1: 2 free, 5 % of 120 off), Small 5 (no slab); April's 50 is after the scheme.
        Assert.Matches($"<td>P188 Dist {tag}</td><td>2</td><td>1</td><td>17.00</td><td>2.00</td><td>6.00</td>", page);
    }
}
