/*
 * Tests the forecast screen. There a plan type, distributor, month and year are chosen, Display
 * fills a grid of items, and Update saves their quantities into the Forecast table. Each test
 * writes an area mapped to admin, a distributor in it and items tied to a brand. It reads the
 * saved rows back through Db.Positional. Display must come first: the box names are taken from the
 * grid it returns, and Update refuses choices that differ from the grid shown.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 034: Forecast (Transactions), a distributor's planned quantities item by item (the FORECASTTYPE setting)
// for a month and plan type. No page in the build makes distributors or items, so the test writes its own to
// the database stand-in: a distributor in an area of the admin's, and two items with their brand.
public class Part034Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Walks admin's menu to the forecast screen. It checks that the menu button answers
    /// go('Forecast.aspx'), then opens the page.
    /// </summary>
    static async Task<Browser> OpenForecast()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('Forecast.aspx')", await browser.Post("Btn-1340.000"));
        await browser.Open("Forecast.aspx");
        return browser;
    }

    // The name of the quantity box on the grid row of an item.
    static string QtyBox(string html, string itemId) =>
        Regex.Match(html, "lblID[^>]*>" + itemId + "</span>.*?name=\"([^\"]*txtQTY)\"").Groups[1].Value;

    [Fact]
    public async Task SavesTheQuantitiesEnteredWithTheItemsBrand()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), item1 = NewId(), item2 = NewId();
        var tag = "P034" + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        foreach (var (id, name) in new[] { (item1, tag + " Item A"), (item2, tag + " Item B") })
        {
            Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", id, name, brand, tag + " Brand");
            // The item's brand is given in PItem and also as a Brand subgroup in ItemDetails.
            Sql("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'Brand', @p1)", id, brand);
        }

        using var browser = await OpenForecast();
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
        // Plan type 2, March 2024. The same pairs are posted with each later button, so the page
        // keeps seeing the same choice.
        var choice = new[] { ("ddlPlantypeList", "2"), ("ddlDistributor", dist), ("ddlMonth", "3"), ("ddlYear", "2024") };
        var page = await browser.Post("BtnDisplay", choice);
        Assert.Contains($"{tag} Item A", page);
        Assert.Contains($"{tag} Item B", page);

        // Each box's generated name is found next to its item's id, so each value reaches the
        // right row whatever order the grid uses.
        string boxA = QtyBox(page, item1), boxB = QtyBox(page, item2);
        // Item A gets 25 and item B an empty box, which must leave B with no Qty.
        await browser.Post("btnUpdate", [.. choice, (boxA, "25"), (boxB, "")]);
        // The row is saved with the distributor as TargetId, the chosen plan type, month and year,
        // and the item's brand.
        Assert.Equal(brand, Sql("SELECT BrandId FROM Forecast WHERE TargetId = @p0 AND ItemId = @p1 AND PlanType = 2 AND Month = 3 AND Year = 2024", dist, item1));
        Assert.Null(Sql("SELECT Qty FROM Forecast WHERE TargetId = @p0 AND ItemId = @p1", dist, item2));

        // Shown again, the item keeps its quantity; the same period under the other plan type has none.
        page = await browser.Post("BtnDisplay", choice);
        // Shown again, item1's row shows the saved 25 with two decimals in its box.
        Assert.Matches($">{item1}</span></td><td>[^<]*</td><td><input[^>]*value=\"25.00\"", page);
        page = await browser.Post("BtnDisplay", ("ddlPlantypeList", "1"), ("ddlDistributor", dist), ("ddlMonth", "3"), ("ddlYear", "2024"));
        // Plan type 1 for the same distributor and month shows no value in the box, because
        // forecasts are kept per plan type.
        Assert.DoesNotMatch($">{item1}</span></td><td>[^<]*</td><td><input[^>]*value=", page);
    }

    [Fact]
    public async Task AQuantityThatIsNoNumberKeepsTheSavedForecastAndSaysSo()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), item = NewId();
        var tag = "Q034" + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        Sql("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'Brand', @p1)", item, brand);

        using var browser = await OpenForecast();
        var choice = new[] { ("ddlPlantypeList", "2"), ("ddlDistributor", dist), ("ddlMonth", "4"), ("ddlYear", "2024") };
        var box = QtyBox(await browser.Post("BtnDisplay", choice), item);
        // A valid 25 is saved first, so the failed update has a value to keep.
        await browser.Post("btnUpdate", [.. choice, (box, "25")]);
        Assert.Contains("Forecast could not be saved.", await browser.Post("btnUpdate", [.. choice, (box, "twenty")]));
        // The rejected update left the earlier 25 unchanged.
        Assert.Equal(25, Convert.ToDouble(Sql("SELECT Qty FROM Forecast WHERE TargetId = @p0 AND ItemId = @p1 AND PlanType = 2 AND Month = 4 AND Year = 2024", dist, item)));
    }

    [Fact]
    public async Task DisplayWithoutPlanTypeOrDistributorAsksForThem()
    {
        using var browser = await OpenForecast();
        // Plan type 0 with no distributor: the page asks for both and shows no grid to update.
        var page = await browser.Post("BtnDisplay", ("ddlPlantypeList", "0"), ("ddlMonth", "3"), ("ddlYear", "2024"));
        Assert.Contains("Please Select Plan Type  and Distributor", page);
        Assert.DoesNotContain("btnUpdate", page);
    }

    // The grid of March shown, May chosen and Update pressed without Display: May's saved forecast stays as it was.
    [Fact]
    public async Task UpdateAfterTheMonthWasChangedKeepsThatMonthsForecast()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), item = NewId();
        var tag = "R034" + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        Sql("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'Brand', @p1)", item, brand);

        using var browser = await OpenForecast();
        var may = new[] { ("ddlPlantypeList", "2"), ("ddlDistributor", dist), ("ddlMonth", "5"), ("ddlYear", "2024") };
        // May is saved with 40 first.
        var box = QtyBox(await browser.Post("BtnDisplay", may), item);
        await browser.Post("btnUpdate", [.. may, (box, "40")]);
        var march = new[] { ("ddlPlantypeList", "2"), ("ddlDistributor", dist), ("ddlMonth", "3"), ("ddlYear", "2024") };
        // The grid now shows March, and March's box name is taken for the next post.
        box = QtyBox(await browser.Post("BtnDisplay", march), item);
        // Update carries May's choices with March's grid box. The page asks for Display again and
        // saves nothing.
        Assert.Contains("Please click Display again", await browser.Post("btnUpdate", [.. may, (box, "25")]));
        Assert.Equal(40, Convert.ToDouble(Sql("SELECT Qty FROM Forecast WHERE TargetId = @p0 AND ItemId = @p1 AND PlanType = 2 AND Month = 5 AND Year = 2024", dist, item)));
    }
}
