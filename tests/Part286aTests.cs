/*
 * Drives Part 286's screens end to end: tests seed rows through Run with named parameters, open a
 * screen through the menu as the admin, post fields, buttons or uploaded files, and check the
 * reply or the table an upload wrote to. Fresh ids from NewId and names carrying a six-digit Tag
 * keep one run's rows apart from other data. The two import tests give the page the distributor id
 * only through the uploaded file's name, after the underscore, and read it back from
 * ImportCustomerClass.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 286's first half: Division Selection (DivisionSelection.aspx.cs, Administration 4650), Import Customer Class (ImportCustomerClass.aspx.cs,
// Imports 4651), Contract Master (Masters 4652), and the pages below them.
public class Part286aTests
{
    /// <summary>
    /// Each tuple gives a parameter name as written in the SQL, @ included, and its value, so the
    /// tuples can come in any order.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Fifteen characters, zero-padded on the left: 1234567 becomes 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// A six-digit number from 100000 to 999999, put into names such as 286 Type 123456.
    /// </summary>
    static string Tag() => Random.Shared.Next(100000, 1000000).ToString();

    // The item type chosen, the page goes on to the favourite report last opened (a dashboard the test makes, as 260b's does).
    [Fact]
    public async Task DivisionSelectionListsTheItemTypesAndGoesOnToTheFavouriteReport()
    {
        string tag = Tag(), type = NewId(), fav = NewId();
        // The tile's ControlMaster Id is this random int, and the tile is referred to below as
        // tile + .000.
        int tile = Random.Shared.Next(100000, 99999999);
        // The MenuId is 05. + the favourite id as a number + .00, and long.Parse drops the
        // padding: 000000001234567 gives 05.1234567.00. The favourite is a dashboard of the admin
        // user.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'ITEMTYPE', @Name, @Name);" +
            "INSERT INTO FavouriteReport (Id, ReportTitle, Criteria, IsCompanyDashboard, SendMailAs, Format, Action) VALUES (@F, @T, @C, 0, '0', '1', 0);" +
            "INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard) VALUES (@F, '000000000000001', 1);" +
            "INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Alias) VALUES (@C2, @T, 0, 'NewWelcomeFavourite.aspx', @M, '0,120,215', @T);" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@C2, '000000000000001', 0)",
            ("@Id", type), ("@Name", "286 Type " + tag), ("@F", fav), ("@T", "286 Dashboard " + tag),
            ("@C", "ROW:ITEM COL: WHERE:Sales.DistributorId=\"" + fav + "\" ORDER:0 DATA:SALE"), ("@C2", tile), ("@M", "05." + long.Parse(fav) + ".00"));
        try
        {
            using var browser = await Browser.AdminOnMenu();
            // Opening the menu with the tile as FavoriteId opens the favourite, so it is the one
            // last opened when Division Selection goes on.
            await browser.Open("Menu.aspx?CustID=0&RecentId=&FavoriteId=" + tile + ".000");
            await browser.Open("Menu.aspx");
            await browser.Post("MenuBtn-60.000");
            // MenuBtn-60.000 opens the administration menu; the Btn-4650.000 reply sends the
            // browser to DivisionSelection.aspx through go(...).
            Assert.Contains("go('DivisionSelection.aspx')", await browser.Post("Btn-4650.000"));
            Assert.Contains(">286 Type " + tag + "<", await browser.Open("DivisionSelection.aspx"));
            // btnLogin with the item type chosen leads to the dashboard, whose reply carries the
            // favourite's title and whose URL is checked next.
            Assert.Contains("286 Dashboard " + tag, await browser.Post("btnLogin", ("ddlItemType", type)));
            Assert.EndsWith("/NewWelcomeFavourite.aspx", browser.Url.AbsolutePath);
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id = @Id; DELETE FROM ControlAccessRights WHERE ControlId = @C2; DELETE FROM ControlMaster WHERE Id = @C2;" +
                " DELETE FROM FavouriteReportUsers WHERE FavouriteId = @F; DELETE FROM FavouriteReport WHERE Id = @F", ("@Id", type), ("@C2", tile), ("@F", fav));
        }
    }

    [Fact]
    public async Task ImportCustomerClassReadsTheDistributorsWorkbook()
    {
        // dist is never inserted; it reaches the page only in the file name after the underscore.
        string tag = Tag(), dist = NewId(), customer = NewId();
        using var browser = await Browser.AdminOnScreen("30.000", "4651.000", "ImportCustomerClass.aspx");
        // The fourteen headers the import expects, in order.
        string[] header = { "Code", "Name", "Area", "Licence Type", "Licence No", "Sales", "Beat", "DBSR", "Class", "CDOS", "Group", "Firm", "Octroi Zone", "TSM" };
        var book = Part100aTests.Workbook("Sheet1", header, new[] { customer, "286 Shop " + tag, "North", "FL", "77", "1200", "Beat 1", "DBSR 1", "286 Class " + tag, "CDOS 1", "Group 1", "Firm 1", "Zone 1", "TSM 1" });
        await browser.PostFiles("btnExcelToDB", ("FileUpload1", "286Class" + tag + "_" + dist + ".xls", book));
        // The saved class is read back under the file name's distributor and the row's Code.
        Assert.Equal("286 Class " + tag, Run("SELECT CustomerClass FROM ImportCustomerClass WHERE DISTRIBUTORID = @Dist AND CustomerId = @Id", ("@Dist", dist), ("@Id", customer)));
        // a workbook short of the template's fourteen columns is refused
        await browser.Open("ImportCustomerClass.aspx");
        // The page is opened afresh before this upload; a two-column workbook fails the column
        // check with the message asserted.
        Assert.Contains("Please Check Column Name or No Of COlumn", await browser.PostFiles("btnExcelToDB", ("FileUpload1", "286Short" + tag + "_" + dist + ".xls", Part100aTests.Workbook("Sheet1", new[] { "Code", "Name" }, new[] { NewId(), "x" }))));
        Run("DELETE FROM ImportCustomerClass WHERE DISTRIBUTORID = @Dist", ("@Dist", dist));
    }

    // A workbook whose name ends in .XLS is read as one ending in .xls.
    [Fact]
    public async Task ImportCustomerClassReadsAWorkbookNamedInCapitals()
    {
        string tag = Tag(), dist = NewId(), customer = NewId();
        using var browser = await Browser.AdminOnScreen("30.000", "4651.000", "ImportCustomerClass.aspx");
        string[] header = { "Code", "Name", "Area", "Licence Type", "Licence No", "Sales", "Beat", "DBSR", "Class", "CDOS", "Group", "Firm", "Octroi Zone", "TSM" };
        var book = Part100aTests.Workbook("Sheet1", header, new[] { customer, "286 Shop " + tag, "North", "FL", "77", "1200", "Beat 1", "DBSR 1", "286 Class " + tag, "CDOS 1", "Group 1", "Firm 1", "Zone 1", "TSM 1" });
        // Same workbook and check as above, with the file name and its extension in capitals.
        await browser.PostFiles("btnExcelToDB", ("FileUpload1", "286CLASS" + tag + "_" + dist + ".XLS", book));
        Assert.Equal("286 Class " + tag, Run("SELECT CustomerClass FROM ImportCustomerClass WHERE DISTRIBUTORID = @Dist AND CustomerId = @Id", ("@Dist", dist), ("@Id", customer)));
        Run("DELETE FROM ImportCustomerClass WHERE DISTRIBUTORID = @Dist", ("@Dist", dist));
    }

    [Fact]
    public async Task ContractMasterFindsTheCustomersContracts()
    {
        string tag = Tag(), customer = NewId(), asset = NewId();
        // One customer with one contract for a cooler asset type covering 2024.
        Run("INSERT INTO PCustomer (CustomerId, Party) VALUES (@Cust, @Party); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Asset, 'ASSETTYPE', @AssetName, @AssetName);" +
            " INSERT INTO Contract (CustomerId, AssetTypeId, FromDate, ToDate) VALUES (@Cust, @Asset, '2024-01-01', '2024-12-31')",
            ("@Cust", customer), ("@Party", "286 Outlet " + tag), ("@Asset", asset), ("@AssetName", "286 Cooler " + tag));
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4652.000", "ContractMaster.aspx");
            // The asset type list is filled when the page opens.
            Assert.Contains(">286 Cooler " + tag + "<", browser.Html);
            var page = await browser.Post("btnGo", ("txtCustomerName", "286 Outlet " + tag), ("ddlAssetType", asset));
            Assert.Contains("<td>286 Outlet " + tag + "</td>", page);
            Assert.Contains("<td>286 Cooler " + tag + "</td>", page);
            // Reset posted with the same fields clears the grid, so the outlet no longer shows.
            page = await browser.Post("btnReset", ("txtCustomerName", "286 Outlet " + tag), ("ddlAssetType", asset));
            Assert.DoesNotContain("286 Outlet " + tag, page);
        }
        finally
        {
            Run("DELETE FROM Contract WHERE CustomerId = @Cust; DELETE FROM SubGroupMaster WHERE Id = @Asset", ("@Cust", customer), ("@Asset", asset));
        }
    }

    [Fact]
    public async Task BrandFindsTheBrandByItsNameExportsItAndOpensIt()
    {
        string tag = Tag(), id = NewId(), other = NewId();
        // Two brands: the search text Brand + tag is in 286 Brand tag but not in 286 Other tag.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'BRAND', @Name, @Alias); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Other, 'BRAND', @OtherName, 'X')",
            ("@Id", id), ("@Name", "286 Brand " + tag), ("@Alias", "B" + tag), ("@Other", other), ("@OtherName", "286 Other " + tag));
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4653.000", "Brand.aspx");
            var page = await browser.Post("btSearch", ("txtBrandName", "Brand " + tag));
            // The name is a link followed by the alias cell.
            Assert.Matches($">286 Brand {tag}</a>\\s*</td><td>B{tag}</td>", page);
            Assert.DoesNotContain("286 Other " + tag, page);
            Assert.Contains("286 Brand " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
            Assert.Contains("286 Brand " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
            // The brand's name opens it for editing.
            var link = System.Text.RegularExpressions.Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>286 Brand " + tag).Groups[1].Value;
            Assert.Contains("AddNew.aspx?Group=BRAND&ID=" + id, (await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link))).Replace("\\u0026", "&"));
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id IN (@Id, @Other)", ("@Id", id), ("@Other", other));
        }
    }

    [Fact]
    public async Task DistOctroiReimbSummaryReimbursesTheZonesRateOnTheDistributorsSales()
    {
        string tag = Tag(), area = NewId(), dist = NewId(), cust = NewId(), item = NewId(), brand = NewId(), zone = NewId();
        // The customer carries the octroi zone, whose rate is 4, and is mapped to the admin; 10
        // units at 50 are sold in March and 99 in April.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, @AreaName, @Area); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Dist, @DistName, @Area, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, OctroiZoneId, OctroiZone) VALUES (@Cust, @Shop, @Area, @Zone, @ZoneName);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@Cust, '000000000000001');" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@Item, @ItemName, @Brand, @BrandName); INSERT INTO OctroiZoneRate (OctroiZoneId, Rate) VALUES (@Zone, 4);" +
            " INSERT INTO Sales (DistributorId, CustomerId, ItemId, VoucherDate, SaleQuantity, PriceToStockiest) VALUES (@Dist, @Cust, @Item, '2026-03-10', 10, 50), (@Dist, @Cust, @Item, '2026-04-10', 99, 50)",
            ("@Area", area), ("@AreaName", "286 Area " + tag), ("@Dist", dist), ("@DistName", "286 Dist " + tag), ("@Cust", cust), ("@Shop", "286 Shop " + tag),
            ("@Zone", zone), ("@ZoneName", "286 Zone " + tag), ("@Item", item), ("@ItemName", "286 Item " + tag), ("@Brand", brand), ("@BrandName", "286 Brand " + tag));
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4654.000", "DistOctroiReimbSummary.aspx");
            Assert.Contains($"<option value=\"{dist}\">286 Dist {tag}</option>", browser.Html);
            // The dates cover March 2026 only.
            var page = await browser.Post("btnGenerate", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026"));
            // March's 10 at 50 is 500, and 4 % of it is reimbursed; April's sale is out of the dates.
            var row = System.Text.RegularExpressions.Regex.Match(page, "<tr[^>]*>(?:(?!</tr>).)*286 Dist " + tag + "(?:(?!</tr>).)*</tr>", System.Text.RegularExpressions.RegexOptions.Singleline).Value;
            // Each cell's text, trimmed of the space around it.
            var cells = System.Text.RegularExpressions.Regex.Matches(row, "<td[^>]*>\\s*([^<]*?)\\s*</td>");
            // Trailing zero decimals are dropped so 500.00 compares as 500; 4 % of 500 gives the
            // 20 in the last cell.
            Assert.Equal(new[] { "286 Dist " + tag, "286 Brand " + tag, "286 Zone " + tag, "10", "500", "4", "20" },
                System.Linq.Enumerable.Select(cells, c => System.Text.RegularExpressions.Regex.Replace(c.Groups[1].Value, "\\.0+$", "")));
            var file = await browser.PostForPopupFile("btnExcel", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026"));
            Assert.Contains(">286 Zone " + tag + "<", Browser.FileText(file));
        }
        finally
        {
            Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @Area", ("@Area", area));
        }
    }
    // The first tab: an executive's target for March against his distributor's sales of an own brand in March.
    [Fact]
    public async Task ExecutiveTargetVsAchievementSetsTheExecutivesTargetAgainstHisDistributorsSales()
    {
        string tag = Tag(), user = NewId(), dist = NewId(), item = NewId(), brand = NewId();
        // The executive is a Type 2 user linked to the distributor through division 286; the item
        // has Flag 1, the March target is 40, and sales are 30 at 5 in March and 99 in April.
        // TargetDetails takes MAX(Id) of the target named after him.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@User, @UserName, @UserName, 'x', 2, 1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@Dist, @DistName, 1); INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@Dist, '286', @User);" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand, Flag) VALUES (@Item, @ItemName, @Brand, @BrandName, 1);" +
            " INSERT INTO TargetMaster (Name, DistributionLevel, TargetOf) VALUES (@UserName, 2, 2);" +
            " INSERT INTO TargetDetails (TargetMasterId, EntityId, FromDate, ToDate, Target) SELECT MAX(Id), @User, '2026-03-01', '2026-03-31', 40 FROM TargetMaster WHERE Name = @UserName;" +
            " INSERT INTO Sales (DistributorId, ItemId, VoucherDate, SaleQuantity, PriceToStockiest) VALUES (@Dist, @Item, '2026-03-10', 30, 5), (@Dist, @Item, '2026-04-10', 99, 5)",
            ("@User", user), ("@UserName", "286 Exec " + tag), ("@Dist", dist), ("@DistName", "286 Dist " + tag), ("@Item", item), ("@ItemName", "286 Item " + tag), ("@Brand", brand), ("@BrandName", "286 Brand " + tag));
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4655.000", "ExecutiveTargetVsAchievement.aspx");
            // The first tab is opened before its brand list and Go button are used.
            await browser.Post("btnExecutiveTargetVsAchievement");
            Assert.Contains($"<option value=\"{brand}\">286 Brand {tag}</option>", browser.Html);
            // Go without a month gives this message.
            Assert.Contains("Please select MonthYear", await browser.Post("btnGo", ("txtUserID", user)));
            var page = await browser.Post("btnGo", ("ddlMonthYear", "Mar-2026"), ("ddlBrand", brand), ("txtUserID", user));
            // Target 40, then achievement 30; the decimals are optional in the match.
            Assert.Matches("<td>286 Exec " + tag + "</td><td>40(\\.0+)?</td><td>30(\\.0+)?</td>", page);
            Assert.Contains("<td>286 Exec " + tag + "</td>", Browser.FileText(await browser.PostForPopupFile("btnExport")));
        }
        finally
        {
            Run("DELETE FROM TargetDetails WHERE EntityId = @User; DELETE FROM TargetMaster WHERE Name = @UserName; DELETE FROM DistributorDivisionSalesman WHERE UserId = @User; DELETE FROM UserMaster WHERE Id = @User",
                ("@User", user), ("@UserName", "286 Exec " + tag));
        }
    }

    // A distributor in the CSV with no cut-off date: only its differential flag is set, on Update (confirmed).
    [Fact]
    public async Task DistributorDifferentialFlagAndDateCSVSetsTheFlagOfADistributorWithoutADate()
    {
        string tag = Tag(), dist = NewId();
        // The flag starts at 0, and the ERP code is E plus the tag.
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@Dist, @Name, @Erp, 1); INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport) VALUES (@Dist, 0)",
            ("@Dist", dist), ("@Name", "286 Dist " + tag), ("@Erp", "E" + tag));
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4656.000", "DistributorDifferentialFlagAndDateCSV.aspx");
            // Posting with no file gives the Select File message.
            Assert.Contains("Select File", await browser.PostFiles("btnImportExcel"));
            // The CSV names the distributor by its id without the leading zeros and leaves the
            // date empty.
            var csv = System.Text.Encoding.ASCII.GetBytes("DistributorId,DifferentialCutOffDate\r\n" + dist.TrimStart('0') + ",\r\n");
            var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "286Diff" + tag + ".csv", csv));
            // The preview names the distributor as its name, an underscore, then its ERP code.
            Assert.Contains("286 Dist " + tag + "_E" + tag, page);
            Assert.Contains("Only flag will be set, not Date", page);
            // Update is posted with confirm_value Yes, the answer given to its confirmation.
            page = await browser.PostFilesWithValues("btnUpdate", new[] { ("confirm_value", "Yes") });
            Assert.Contains("Flag Set", page);
            // After the update the distributor's differential flag reads true.
            Assert.Equal(true, Run("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorId = @Dist", ("@Dist", dist)));
        }
        finally
        {
            Run("DELETE FROM DistributorFileTypeSettings WHERE DistributorId = @Dist", ("@Dist", dist));
        }
    }
}
