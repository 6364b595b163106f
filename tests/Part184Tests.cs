/*
 * Each test writes the rows its screen reads, opens the screen as admin through OnTile, and checks
 * the grid, the database or both. Area Merge goes from Area Tree Options to AreaMerge.aspx and
 * then back to the area tree. Cost Card computes and saves a zone reimbursement twice to show that
 * a second save replaces the item's rows. DSRLaunchGrid builds the launch grid for a brand and
 * hands the browser to two tests, which own and dispose it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 184: Asset Activity Details (Reports 3890), Cost Card (Masters 3891), DSR Launch (Transactions 3892), Generic Sub
// Group Master (Masters 3893, 042_net's built copy of the screen), MDM Customer List (Linking 3894), Score Card Summary
// (Reports 3895) and Area Merge (AreaMerge.aspx, opened by Area Tree Options). The tests make their own rows.
public class Part184Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Opens the given page as admin from the menu group and tile; the caller disposes it.
    /// </summary>
    static Task<Browser> OnTile(string group, string tile, string url) => Browser.AdminOnScreen(group, tile, url);

    [Fact]
    public async Task AssetActivityDetailsListsTheFirstLoginOfAnAssignedDevice()
    {
        // imei is IM followed by the user id's last eight characters.
        string user = NewId(), imei = "IM" + user.Substring(7);
        Run("INSERT INTO UserMaster (Id, Name) VALUES (@p0, @p1)", user, "184 user " + imei);
        // The asset's id is the user's id, and it carries the same IMEI as the activity row.
        Run("INSERT INTO AssetMaster (Id, UserId, Imei, Type) VALUES (@p0, @p0, @p1, 'Tablet184')", user, imei);
        Run("INSERT INTO AssetActivityDetails (UserId, ImeiNO, ActivityId, DateTime) VALUES (@p0, @p1, 5, '2025-03-04 10:00')", user, imei);
        using var browser = await OnTile("35.000", "3890.000", "AssetActivityDetails.aspx");
        // The grid row shows user name, asset type and IMEI in that order.
        Assert.Matches($"184 user {imei}</td><td>Tablet184</td><td>{imei}</td>", browser.Html);
    }

    [Fact]
    public async Task MDMCustomerListShowsOnlyUnlinkedCustomers()
    {
        string a = "MDMA" + NewId().Substring(7), b = "MDMB" + NewId().Substring(7);
        Run("INSERT INTO MDMCustomer (ID, NAME) VALUES (@p0, @p0); INSERT INTO MDMCustomer (ID, NAME) VALUES (@p1, @p1)", a, b);
        // b is linked to an MDM id, so only a should be listed.
        Run("INSERT INTO SelsalixCustomerMDMIntegration (CustomerId, MDMID) VALUES ('X', @p0)", b);
        using var browser = await OnTile("20.000", "3894.000", "MDMCustomerList.aspx");
        Assert.Contains(">" + a + "<", browser.Html);
        Assert.DoesNotContain(">" + b + "<", browser.Html);
    }

    [Fact]
    public async Task GenericSubgroupMasterFindsASubGroupByName()
    {
        string id = NewId(), name = "GSub184 " + id.Substring(9);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRAND', @p1, 'G184')", id, name);
        // Reaches the screen from its tile with an empty GroupId, then opens it for BRAND.
        using var browser = await OnTile("10.000", "3893.000", "GenericSubgroupmaster.aspx?GroupId=");
        await browser.Open("GenericSubgroupmaster.aspx?GroupId=BRAND");
        Assert.Contains(name, await browser.Post("btGSubSearch", ("txtGSubName", name)));
    }

    [Fact]
    public async Task AreaMergeMovesTheChildsCustomersToTheParent()
    {
        string parent = NewId(), child = NewId(), cust = NewId(), user = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p2, 'AREA', @p3)",
            parent, "Merge184 " + parent.Substring(9), child, "Child184 " + child.Substring(9));
        // child sits under parent in the area tree; the customer and supplier rows below both put
        // their id in child's area.
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId) VALUES (@p0, @p1, '2')", child, parent);
        Run("INSERT INTO UserMaster (Id, Name) VALUES (@p0, 'Cust184')", user);
        Run("INSERT INTO PCustomer (CustomerId, Party, UserId) VALUES (@p0, 'Cust184', @p1)", cust, user);
        Run("INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p0, 'AREA', @p1)", cust, child);
        Run("INSERT INTO SupplierMaster (Id, UserId) VALUES (@p0, @p1)", cust, user);
        Run("INSERT INTO SupplierDetails (SupplierId, GroupId, SubGroupId) VALUES (@p0, 'AREA', @p1)", cust, child);

        using var browser = await OnTile("10.000", "1600.000", "AreaTreeOptions.aspx");
        // Choosing Area Merge in the options posts back and lands on AreaMerge.aspx, whose reply
        // shows the parent area.
        Assert.Contains("Merge184 " + parent.Substring(9), await browser.Post("__EVENTTARGET", ("rdoAreaTreeOptions", "Area Merge")));
        Assert.Equal("/AreaMerge.aspx", browser.Url.AbsolutePath);
        // Merging into parent sends the browser back to the area tree.
        await browser.Post("btnUpdate", ("ddlParent", parent));
        Assert.Equal("/admn_areatree.aspx", browser.Url.AbsolutePath);  // back to the area tree (003's admn_areatree.aspx)
        Assert.Equal(parent, Db.Positional("SELECT SubGroupId FROM CustomerDetails WHERE CustomerId = @p0", new object[] { cust }));
        // The customer's area is now parent, and child has no AreaTree row left.
        Assert.Equal(0L, Convert.ToInt64(Db.Positional("SELECT COUNT(*) FROM AreaTree WHERE AreaId = @p0", new object[] { child })));
    }

    [Fact]
    public async Task CostCardSavesTheMRPAndEachZonesReimbursement()
    {
        string item = NewId(), zone = NewId(), state = NewId();
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p0, @p1, 10)", item, "Cost184 " + item.Substring(9));
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'OCTROIZONE', @p1)", zone, "Zone184 " + zone.Substring(9));
        Run("INSERT INTO OctroiZoneRate (OctroiZoneId, Rate) VALUES (@p0, 5)", zone);
        using var browser = await OnTile("10.000", "3891.000", "CostCard.aspx");
        // state is a fresh id, used only as the key of the saved MRP.
        var page = await browser.Post("btnGo", ("txtAreaID", state));
        // Name of the txtQTY box that follows the item's name span.
        var name = Regex.Match(page, "Cost184 " + item.Substring(9) + "</span>.*?name=\"([^\"]*txtQTY)\"", RegexOptions.Singleline).Groups[1].Value;
        Assert.True(name != "", page);
        page = await browser.Post("btnOctroiReimbursement", (name, "100"));
        // MRP 100 x 10 bottles = 1000: sales tax 180, retail margin 82, 918 - (0.1 / 1.05 + 180) = 737.90
        Assert.Contains("737.90", page);
        // Save stores the MRP per item and state, and the computed amount per item and zone.
        Assert.Contains("OctroiZone Rate Updated Successfully.", await browser.Post("btnSave", (name, "100")));
        Assert.Equal(100L, Convert.ToInt64(Db.Positional("SELECT MRP FROM ItemMRP WHERE ItemId = @p0 AND StateId = @p1", new object[] { item, state })));
        // The details row is keyed by the item id as ItemMRPID.
        Assert.Equal(737.90m, Convert.ToDecimal(Db.Positional("SELECT Amount FROM ItemMRPDetails WHERE ItemMRPID = @p0 AND ZoneID = @p1", new object[] { item, zone })));
        // A changed MRP saved a second time replaces the item's rows instead of adding to them
        page = await browser.Post("btnGo", ("txtAreaID", state));
        name = Regex.Match(page, "Cost184 " + item.Substring(9) + "</span>.*?name=\"([^\"]*txtQTY)\"", RegexOptions.Singleline).Groups[1].Value;
        await browser.Post("btnOctroiReimbursement", (name, "120"));
        await browser.Post("btnSave", (name, "120"));
        // One row remains, with MRP 120, read back as 1 120.
        Assert.Equal("1 120", Db.Positional("SELECT CAST(COUNT(*) AS varchar) + ' ' + CAST(MAX(MRP) AS varchar) FROM ItemMRP WHERE ItemId = @p0 AND StateId = @p1", new object[] { item, state }));
        Assert.Equal(1L, Convert.ToInt64(Db.Positional("SELECT COUNT(*) FROM ItemMRPDetails WHERE ItemMRPID = @p0 AND ZoneID = @p1", new object[] { item, zone })));
    }

    [Fact]
    public async Task ScoreCardGivesEachStatesShareOfTheBrandsMonthAndItsYearToDate()
    {
        // The brand and the two states carry the item id's last six characters.
        string brand = "SC184 " + NewId().Substring(9), item = NewId(), a = "StateA184 " + item.Substring(9), b = "StateB184 " + item.Substring(9);
        int y = DateTime.Today.Year - 1;  // the page offers the financial years of the last calendar year
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p0, @p1, @p0, @p1)", item, brand);
        void Sale(string state, decimal qty, DateTime date)
        {
            // Each sale gets its own distributor in the given state, mapped to the Admin user.
            string dist = NewId();
            Run("INSERT INTO PDistributor (DistributorId, Distributor, State) VALUES (@p0, @p0, @p1); INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', '000000000000001')", dist, state);
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'SC1', @p1, @p2, @p3)", dist, date, item, qty);
        }
        Sale(a, 30, new DateTime(y, 3, 10));
        Sale(a, 5, new DateTime(y - 1, 6, 1));    // earlier in the financial year (April to March)
        Sale(a, 100, new DateTime(y - 1, 3, 31)); // the year before: left out
        // The brand's March total is 30 plus 10, which is 40.
        Sale(b, 10, new DateTime(y, 3, 20));
        using var browser = await OnTile("35.000", "3895.000", "ScoreCard.aspx");
        Assert.Contains($"<option selected=\"selected\" value=\"{y}-{y + 1}\">", browser.Html);  // the financial year that ends in this calendar year
        var page = await browser.Post("btnGo", ("ddlMonth", "Mar"), ("ddlYear", $"{y - 1}-{y}"));
        // A's share of the brand's March 30 / 40, its March and its year to March (30 + 5)
        Assert.Matches($"<td>{a}</td>(?:(?!</tr>).)*<td>75</td><td>30</td><td>35</td>", page);
        // B has 10 of 40, which is 25, and its year to date is its March sale alone.
        Assert.Matches($"<td>{b}</td>(?:(?!</tr>).)*<td>25</td><td>10</td><td>10</td>", page);
        Assert.Contains(a, Browser.FileText(await browser.PostForPopupFile("ExportToExcel")));
    }

    static async Task<(Browser, string, string[])> DSRLaunchGrid()
    {
        // One brand with two sizes, each its own item.
        string brand = NewId(), s1 = NewId(), s2 = NewId();
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSizeId, ItemSize, SizeSequence) VALUES (@p0, 'L184a', @p1, @p2, @p0, '750ML184', 1)", s1, brand, "Brand184 " + brand.Substring(9));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSizeId, ItemSize, SizeSequence) VALUES (@p0, 'L184b', @p1, @p2, @p0, '375ML184', 2)", s2, brand, "Brand184 " + brand.Substring(9));
        // The DSRLAUNCH setting holds the brand id in single quotes.
        Run("UPDATE Settings SET Name = @p0 WHERE Id = 'DSRLAUNCH'", "'" + brand + "'");
        var browser = await OnTile("45.000", "3892.000", "DSRLaunch.aspx");
        var page = await browser.Post("btnGo", ("ddlBrand", brand), ("txtSysDate", "05-Mar-2025"));
        var boxes = new string[4];
        // Collects the first four txtPQTY or txtAQTY boxes in page order; if the page has fewer
        // than four, indexing throws.
        var m = Regex.Matches(page, "name=\"([^\"]*txt[PA]QTY)\"");
        for (int i = 0; i < 4; i++) boxes[i] = m[i].Groups[1].Value;
        // The caller disposes the returned browser.
        return (browser, brand, boxes);
    }

    [Fact]
    public async Task DSRLaunchSavesTheDaysLaunchOfABrand()
    {
        var (browser, brand, boxes) = await DSRLaunchGrid();
        using var _ = browser;
        var page = await browser.Post("btnGenerate", ("txtOutletPlan", "60"), ("txtOutletActual", "45"), (boxes[0], "24"), (boxes[1], "18"), (boxes[2], "10"), (boxes[3], "5"));
        // 75.00 matches 45 of 60 outlets, as it does 18 of 24.
        Assert.Contains("75.00", page);
        await browser.Post("btnSubmit");
        var id = (string)Db.Positional("SELECT Id FROM DSRLaunch WHERE BrandId = @p0 AND OutletPlan = 60 AND OutletActual = 45", new object[] { brand });
        Assert.NotNull(id);
        // One detail row for each of the brand's two sizes.
        Assert.Equal(2L, Convert.ToInt64(Db.Positional("SELECT COUNT(*) FROM DSRLaunchDetail WHERE DSRLaunchId = @p0", new object[] { id })));
    }

    [Fact]
    public async Task DSRLaunchAsksForTheOutletActual()
    {
        var (browser, _, boxes) = await DSRLaunchGrid();
        using var __ = browser;
        // With no txtOutletActual posted, Generate asks for it.
        Assert.Contains("Please enter Outlet Actual", await browser.Post("btnGenerate", ("txtOutletPlan", "60"), (boxes[0], "24"), (boxes[1], "18")));
    }
}
