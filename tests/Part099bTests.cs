/*
 * Seeds masters straight into SalesDB, opens three pages from the admin menu through OpenFromMenu,
 * and checks each one. The first saves an area user relevance for a chosen region and area. The
 * second searches dispatches by distillery, distributor and remarks. The third runs an inventory
 * report whose days of stock and reorder quantity come from one purchase and one sale. Names carry
 * the id without its leading zeros, so rows of other runs do not match.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 099 (second share): Area User Relevance Details (Masters, 1992), Order Dispatched (Transactions, 1993),
// Inventory Position and Reorder Level (JALTELIOInventoryReorder, Reports, 1994).
public class Part099bTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Posts the menu group button and checks that the tile button answers with a go() to the page.
    /// It then opens the page and returns the browser together with that first page.
    /// </summary>
    static async Task<(Browser, string)> OpenFromMenu(string group, string tile, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        return (browser, await browser.Open(url));
    }

    [Fact]
    public async Task ASalesRepIsMadeRelevantToARegionAndState()
    {
        AreaLevels.Restore();
        // The tag is the region id without its padding zeros, put into the names shown in the
        // lists.
        string regionId = NewId(), areaId = NewId(), tag = regionId.TrimStart('0');
        // A single row: its StateId and State are offered as the region, and its DistrictId and
        // District are offered as the area once that region is chosen.
        Run("INSERT INTO AreaLevelMaster (AreaId, DistrictId, District, StateId, State) VALUES (@Area, @Area, @AreaName, @Region, @RegionName)",
            ("@Area", areaId), ("@AreaName", "A099" + tag), ("@Region", regionId), ("@RegionName", "R099" + tag));
        var (browser, page) = await OpenFromMenu("10.000", "1992.000", "AreaUserRelevanceDetails.aspx");
        using var _ = browser;
        Assert.Contains($"<option value=\"{regionId}\">R099{tag}</option>", page);
        // Changing the region posts back and fills the second list with that region's areas.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", regionId));
        Assert.Contains($"<option value=\"{areaId}\">A099{tag}</option>", page);
        // The area is posted as ddlState, and the relevance row stores it as StateId.
        page = await browser.Post("btnInsert", ("ddlRegion", regionId), ("ddlState", areaId), ("txtuser", "Rep099" + tag));
        // On success, the reply script clicks btnGo in the window that opened this page.
        Assert.Contains("window.opener.document.getElementById('btnGo').click();", page);
        Assert.Equal(1, Run("SELECT COUNT(*) FROM AreaUserRelevance WHERE SalesRepName = @Name AND RegionId = @Region AND StateId = @Area",
            ("@Name", "Rep099" + tag), ("@Region", regionId), ("@Area", areaId)));
    }

    [Fact]
    public async Task ARelevanceWithoutARegionIsRefused()
    {
        AreaLevels.Restore();
        var (browser, page) = await OpenFromMenu("10.000", "1992.000", "AreaUserRelevanceDetails.aspx");
        using var _ = browser;
        // Only the user name is posted, with no region or area.
        page = await browser.Post("btnInsert", ("txtuser", "Rep099none"));
        Assert.Contains("please provide all information..", page);
    }

    [Fact]
    public async Task DispatchesAreFoundByDistilleryDistributorAndRemarks()
    {
        string distillery = NewId(), distributor = NewId(), area = NewId(), dispatch = NewId(), tag = dispatch.TrimStart('0');
        // The id named admin here is the user the dispatches' area is mapped to below.
        string admin = "000000000000001", distilleryUser = NewId(), distributorUser = NewId();
        // The distillery and distributor lists show their users' names, so each master points at a
        // user of its own.
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@Id, @Name, 1)", ("@Id", distilleryUser), ("@Name", "Distillery099 " + tag));
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@Id, @Name, 1)", ("@Id", distributorUser), ("@Name", "Distributor099 " + tag));
        Run("INSERT INTO DistilleryMaster (Id, UserId) VALUES (@Id, @User)", ("@Id", distillery), ("@User", distilleryUser));
        Run("INSERT INTO DistributorMaster (Id, UserId) VALUES (@Id, @User)", ("@Id", distributor), ("@User", distributorUser));
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", area));
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id)", ("@User", admin), ("@Id", area));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, UserId) VALUES (@Id, @Name, @Area, @User)",
            ("@Id", distributor), ("@Name", "Distributor099 " + tag), ("@Area", area), ("@User", distributorUser));
        // Two dispatches from the same pair. The search text 'Rem099' is part of the first one's
        // remarks only, so 'Other099' must stay out of the results.
        foreach (var (id, remarks) in new[] { (dispatch, "Rem099" + tag), (NewId(), "Other099" + tag) })
            Run("INSERT INTO DispatchMaster (Id, DistilleryId, DistributorId, Date, Remarks) VALUES (@Id, @Distillery, @Distributor, GETDATE(), @Remarks)",
                ("@Id", id), ("@Distillery", distillery), ("@Distributor", distributor), ("@Remarks", remarks));
        var (browser, page) = await OpenFromMenu("45.000", "1993.000", "OrderDispatched.aspx");
        using var _ = browser;
        Assert.Contains($"<option value=\"{distillery}\">Distillery099 {tag}</option>", page);
        Assert.Contains($"<option value=\"{distributor}\">Distributor099 {tag}</option>", page);
        page = await browser.Post("btnSearch", ("ddlDistillery", distillery), ("ddlDistributor", distributor), ("txtRemarks", "Rem099"));
        Assert.Contains($"<td>Distillery099 {tag}</td><td>Distributor099 {tag}</td>", page);
        Assert.Contains($"Rem099{tag}", page);
        Assert.DoesNotContain($"Other099{tag}", page);
    }

    [Fact]
    public async Task DispatchRemarksWithAnApostropheAreFound()
    {
        string distillery = NewId(), distributor = NewId(), tag = distillery.TrimStart('0');
        // The distillery's user has the distillery's own id. The search posts only the remarks,
        // which contain an apostrophe and must still find the row.
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@Id, @Name, 1), (@Id2, 'Distributor099', 1);" +
            "INSERT INTO DistilleryMaster (Id, UserId) VALUES (@Id, @Id); INSERT INTO DistributorMaster (Id, UserId) VALUES (@Id2, @Id2);" +
            "INSERT INTO DispatchMaster (Id, DistilleryId, DistributorId, Date, Remarks) VALUES (@Id, @Id, @Id2, GETDATE(), @Remarks)",
            ("@Id", distillery), ("@Id2", distributor), ("@Name", "Distillery099 " + tag), ("@Remarks", "O'Neil099 " + tag));
        var (browser, page) = await OpenFromMenu("45.000", "1993.000", "OrderDispatched.aspx");
        using var _ = browser;
        Assert.Contains($"<td>Distillery099 {tag}</td>", await browser.Post("btnSearch", ("txtRemarks", "O'Neil099 " + tag)));
    }

    [Fact]
    public async Task InventoryDaysAndReorderQuantityAreComputedFromPurchasesAndSales()
    {
        string distributor = NewId(), area = NewId(), item = NewId(), division = NewId(), tag = item.TrimStart('0');
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", area));
        // The area is mapped to user 000000000000001, and the distributor, with a stock norm of 20
        // days, is placed in that area before the distributor list is checked.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Id)", ("@Id", area));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, StockNorm) VALUES (@Id, @Name, @Area, 20)", ("@Id", distributor), ("@Name", "Dist099 " + tag), ("@Area", area));
        // The item's division is marked as validated for the distributor, and the report is then
        // asked for by that division.
        Run("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@Id, @Division, 1)", ("@Id", distributor), ("@Division", division));
        Run("INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@Id, @Name, @Division, @DivisionName)", ("@Id", item), ("@Name", "Item099 " + tag), ("@Division", division), ("@DivisionName", "Seg099 " + tag));
        // A purchase of 25 plus 3 free, 40 days ago, and a sale of 24 plus 2 free, 5 days ago;
        // only the sale falls within the last 30 days.
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@Id, DATEADD(day, -40, GETDATE()), @Item, 25, 3)", ("@Id", distributor), ("@Item", item));
        Run("INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@Id, DATEADD(day, -5, GETDATE()), @Item, 24, 2)", ("@Id", distributor), ("@Item", item));
        var (browser, page) = await OpenFromMenu("35.000", "1994.000", "JALTELIOInventoryReorder.aspx");
        using var _ = browser;
        Assert.Contains($"<option value=\"{distributor}\">Dist099 {tag}</option>", page);
        page = await browser.Post("btnGo", ("ddlDistributor", distributor), ("ddlDivision", division), ("txtDate", DateTime.Today.ToString("dd-MMM-yyyy")));
        // Stock 28 - 26 = 2; 26 sold in 30 days is 0.87 a day (0.866666, as SQL Server divides): 2.3 days of stock; 20 days'
        // norm is 17.33, so 15.33 to re-order.
        var row = System.Text.RegularExpressions.Regex.Replace(page.Substring(page.IndexOf("Item099 " + tag)), "<[^>]*>", "|");
        // Stock may show as 2 or 2.00; the other cells must match as written.
        Assert.Matches(@"^Item099 \d+\|+2(\.00)?\|+0\.87\|+2\.3\|+17\.33\|+15\.33\|", row);

        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExportExcel"), "window.open\\('([^']*_Inventory_Position_[^']*)'").Groups[1].Value;
        // The downloaded export is read back as sheet text and must name the item.
        Assert.Contains("Item099 " + tag, Browser.SheetText(await browser.Download(file)));
    }
}
