using System;
using System.Threading.Tasks;
using Xunit;

// Part 249: AdvancedOptions (Reports 4310): the Reports group's screens as tiles, a screen's tile opening it and Back
// going up to the main menu's groups; SampleDataShip (Reports 4311): a brand's shipments (purchases) of a month, one row
// a distributor (SP_SampleDataShipment), shown and exported.
public class Part249Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task AdvancedOptionsShowsTheGroupsTilesAndOpensAScreen()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4310.000", "AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=1");
        Assert.Contains("name=\"Btn-4311.000\" value=\"Sample Shipment\"", browser.Html);
        Assert.Contains("name=\"Btn-1632.000\" value=\"Sample Depletion\"", browser.Html);
        Assert.Contains("go('SampleDataShip.aspx')", await browser.Post("Btn-4311.000"));
        // Back: up from Reports to the main menu, whose tiles are the groups.
        var page = await browser.Post("Button1");
        Assert.Contains("name=\"Btn-35.000\" value=\"Reports\"", page);
        Assert.DoesNotContain("Btn-4311.000", page);
    }

    [Fact]
    public async Task SampleDataShipSumsTheBrandsShipmentsOfTheMonth()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        string brand = NewId(), itemA = NewId(), itemB = NewId(), distA = NewId(), distB = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'BRAND', @N, @A)", ("@Id", brand), ("@N", "249 Brand " + tag), ("@A", "B249" + tag));
        Run("INSERT INTO PItem (ItemId, Item, BrandAlias) VALUES (@A, 'I1', @B), (@C, 'I2', 'other')", ("@A", itemA), ("@B", "B249" + tag), ("@C", itemB));
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@A, @NA), (@B, @NB)", ("@A", distA), ("@NA", "249 Dealer A" + tag), ("@B", distB), ("@NB", "249 Dealer B" + tag));
        // Dealer A: 2 at 10 and 1 at 4 of the brand in March, 5 of another brand, 7 in April; dealer B: 3 at 5.
        Run("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity, PriceToStockiest) VALUES " +
            "(@A, 'P1', '2008-03-05', @IA, 2, 10), (@A, 'P2', '2008-03-31', @IA, 1, 4), (@A, 'P3', '2008-03-06', @IB, 5, 10), (@A, 'P4', '2008-04-01', @IA, 7, 10), (@B, 'P5', '2008-03-10', @IA, 3, 5)",
            ("@A", distA), ("@B", distB), ("@IA", itemA), ("@IB", itemB));
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4311.000", "SampleDataShip.aspx");
            Assert.Contains("249 Brand " + tag, browser.Html);
            var page = await browser.Post("btnDisplay", ("ddlBrand", "B249" + tag), ("ddlbToDateMonth", "Mar"), ("ddlbToDateYear", "2008"));
            Assert.Contains("FOR THE MONTH OF Mar-2008", page);
            Assert.Matches("<td>249 Dealer A" + tag + "</td><td[^>]*>3[.0]*</td><td[^>]*>24[.0]*</td>", page);
            Assert.Matches("<td>249 Dealer B" + tag + "</td><td[^>]*>3[.0]*</td><td[^>]*>15[.0]*</td>", page);
            Assert.Contains("249 Dealer B" + tag, Browser.FileText(await browser.PostForFile("Button2")));
            // The text export leaves out the first row, as its code says.
            var text = Browser.FileText(await browser.PostForFile("btnExportText", ("ddlBrand", "B249" + tag), ("ddlbToDateMonth", "Mar"), ("ddlbToDateYear", "2008")));
            Assert.Matches("249 Dealer B" + tag + ",3[.0]*,15[.0]*", text);
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id = @Id", ("@Id", brand));
        }
    }
}
