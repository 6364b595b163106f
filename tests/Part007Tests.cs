/*
 * Drives the asset classification, area and report screens through a logged-in browser session,
 * with no page of the program making the rows these screens read. Each test therefore seeds those
 * rows into SQL Server with Run on a short-lived connection from Db, opens the screen through
 * OpenFromMenu, posts its forms and checks the returned HTML, downloaded files and the rows left
 * behind. Names carry a random Tag and ids come from NumericId, so one run's rows are not mistaken
 * for another's. Seeding always comes before the page is opened, because several tests check
 * dropdowns in the page as first served.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 007: Asset Type Classification (Masters) …
// No page in the build makes asset types, distributors or customers, so the tests write their own to the database stand-in.
public class Part007Tests
{
    /// <summary>
    /// User id the seeded rows hang from: salesmen are placed under it in OrganizationTree and
    /// areas are mapped to it in UserAreaMapping, so that the admin's screens list them. It is
    /// zero-filled to 15 characters like the program's other ids.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Opens a new connection to SalesDB on the local host, on the port in SQL_PORT or on 1433 when
    /// that variable is unset, with encryption off. Callers own and dispose it, and each test opens
    /// its own connection rather than sharing one.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Eight upper-case hex characters from a new Guid, appended to names so that a test can find
    /// its own rows in pages and queries. For example, a Guid beginning 3f2a9c01 gives 3F2A9C01.
    /// </summary>
    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

    // Ids as the program makes them (15 digits, a number that fits an int: pages compute max(Id) + 1).
    static string NumericId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Keeps the test bodies short: group is the menu group's tile, tile is the screen's tile and
    /// url is the page that tile leads to, all passed on to Browser.AdminOnScreen.
    /// </summary>
    static Task<Browser> OpenFromMenu(string group, string tile, string url) => Browser.AdminOnScreen(group, tile, url);

    [Fact]
    public async Task AssetTypeClassificationSavesTheChosenPairWithTheClassificationsName()
    {
        // type is the asset type, mapped is a classification already mapped to it and free is one
        // that is not, so the dropdown check below can tell the two apart.
        string tag = Tag(), type = NumericId(), mapped = NumericId(), free = NumericId();
        using (var conn = Db())
        {
            // Asset types and classifications are both SubGroupMaster rows, told apart only by
            // GroupId, and Name and Alias get the same text.
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETTYPE', @p1, @p1)", type, "007 Cooler " + tag);
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETCLASSIFICATION', @p1, @p1)", mapped, "007 Capacity " + tag);
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ASSETCLASSIFICATION', @p1, @p1)", free, "007 Make " + tag);
            // The existing mapping of type to mapped is what must keep mapped out of the
            // classification list once the type is chosen.
            Run(conn, "INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId, LabelName, DataType) VALUES (@p0, @p1, 'Capacity', 'varchar(1000)')", type, mapped);
        }
        // Empty TypeId and ValueId in the address open the page for a new mapping, which is where
        // the menu tile leads.
        using var browser = await OpenFromMenu("10.000", "1070.000", "AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
        Assert.Contains($"<option value=\"{type}\">007 Cooler {tag}</option>", browser.Html);

        // Choosing the type lists the classifications not yet mapped to it.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAssetType"), ("ddlAssetType", type));
        Assert.Contains($"007 Make {tag}</option>", page);
        // Checks the whole page, not just the dropdown, so the mapped classification must not
        // appear anywhere after the type is chosen.
        Assert.DoesNotContain($"007 Capacity {tag}", page);

        // Add only puts the pair into the page's grid, shown as the classification's id and name;
        // nothing is read from the database until btAdd saves it.
        page = await browser.Post("btnAddNew", ("ddlAssetType", type), ("ddlClassification", free));
        Assert.Contains($"<td>{free}</td><td>007 Make {tag}</td>", page);
        // btAdd saves the grid and answers with script closing the popup. The saved row's
        // LabelName must then be the classification's name.
        Assert.Contains("window.close()", await browser.Post("btAdd"));
        using (var conn = Db())
            Assert.Equal("007 Make " + tag, Run(conn, "SELECT LabelName FROM AssetTypeClassificationMapping WHERE AssetTypeId = @p0 AND AssetClassificationId = @p1", type, free));
    }

    [Fact]
    public async Task AssetTypeClassificationWantsAClassification()
    {
        using var browser = await OpenFromMenu("10.000", "1070.000", "AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
        // Takes the first numeric option value on the page as the asset type. If the page has no
        // such option, Groups[1].Value is an empty string.
        var type = Regex.Match(browser.Html, "<option value=\"(\\d+)\">").Groups[1].Value;
        // The classification dropdown posts its prompt text instead of an id, and the page must
        // answer with its message.
        var page = await browser.Post("btnAddNew", ("ddlAssetType", type), ("ddlClassification", "Select Asset Type"));
        Assert.Contains("Asset Classification not selected!!", page);
    }

    [Fact]
    public async Task DSRLaunchReportShowsTheChosenTSMsOutletsAndSizes()
    {
        string tag = Tag(), tsm = NumericId(), brand = NumericId(), size = NumericId(), launch = NumericId();
        using (var conn = Db())
        {
            // Type 2, active, and placed under Admin in OrganizationTree, so that the admin's
            // report offers this user as a TSM checkbox.
            Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", tsm, "007 TSM " + tag);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", tsm, Admin);
            // The PItem row ties the brand to the size, which is where the brand dropdown and the
            // size column get their names; the item's own id is not kept.
            Run(conn, "INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSizeId, ItemSize) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", NumericId(), "007 Item " + tag, brand, "007 Brand " + tag, size, "007 750ML " + tag);
            // 40 outlets planned and 30 reached, on a date inside the March range posted below.
            Run(conn, "INSERT INTO DSRLaunch (Id, Date, UserId, BrandId, OutletPlan, OutletActual) VALUES (@p0, '2026-03-10', @p1, @p2, 40, 30)", launch, tsm, brand);
            // The size line: 20 planned and 15 achieved for the same launch.
            Run(conn, "INSERT INTO DSRLaunchDetail (DSRLaunchId, ItemSizeId, PlannedQty, ActualQty) VALUES (@p0, @p1, 20, 15)", launch, size);
        }
        using var browser = await OpenFromMenu("35.000", "1071.000", "DSRLaunchReport.aspx");
        Assert.Contains($"<option value=\"{brand}\">007 Brand {tag}</option>", browser.Html);
        // The page generates the checkbox names, so the name is found from the value attribute
        // holding the TSM's id; posting that name with "on" checks the box.
        var name = Regex.Match(browser.Html, "name=\"(chkTSM[^\"]*)\" value=\"" + tsm + "\"").Groups[1].Value;

        var page = await browser.Post("btnGo", ("txtFromDt", "01-Mar-2026"), ("txtToDt", "31-Mar-2026"), ("ddlBrand", brand), (name, "on"));
        // Each chosen TSM's block is headed "User :" with the name.
        Assert.Contains($"User :007 TSM {tag}", page);
        // 30 of 40 outlets (75 %), and 15 of 20 of the size (75 %).
        Assert.Matches($"rowspan=2>40</td><td[^>]*>30</td><td[^>]*>75(\\.00)?</td><td align=left>007 750ML {tag}</td><td align=right>20(\\.00)?&nbsp; </td>", page);
        // Export answers with script that opens a generated .xls beside the page. The file name is
        // read from that script and the file downloaded, and its text must hold the size name.
        var file = Regex.Match(await browser.Post("Export"), @"window\.open\('(DSRLAUNCHREPORT[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("007 750ML " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task DSRLaunchReportShowsATSMWithNoOutletsPlanned()
    {
        string tag = Tag(), tsm = NumericId(), brand = NumericId(), size = NumericId(), launch = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", tsm, "007 TSM " + tag);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", tsm, Admin);
            Run(conn, "INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSizeId, ItemSize) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", NumericId(), "007 Item " + tag, brand, "007 Brand " + tag, size, "007 750ML " + tag);
            // A plan of 0 outlets with 3 reached: the report must still list the TSM, although 3
            // of 0 gives no percentage.
            Run(conn, "INSERT INTO DSRLaunch (Id, Date, UserId, BrandId, OutletPlan, OutletActual) VALUES (@p0, '2026-03-10', @p1, @p2, 0, 3)", launch, tsm, brand);
            Run(conn, "INSERT INTO DSRLaunchDetail (DSRLaunchId, ItemSizeId, PlannedQty, ActualQty) VALUES (@p0, @p1, 20, 15)", launch, size);
        }
        using var browser = await OpenFromMenu("35.000", "1071.000", "DSRLaunchReport.aspx");
        var name = Regex.Match(browser.Html, "name=\"(chkTSM[^\"]*)\" value=\"" + tsm + "\"").Groups[1].Value;
        var page = await browser.Post("btnGo", ("txtFromDt", "01-Mar-2026"), ("txtToDt", "31-Mar-2026"), ("ddlBrand", brand), (name, "on"));
        // (?s) lets .* run across line breaks from the user heading to the row, which must show
        // the plan of 0 and the actual of 3.
        Assert.Matches($"User :007 TSM {tag}(?s).*rowspan=2>0</td><td[^>]*>3</td>", page);
    }

    [Fact]
    public async Task OctroiReimbSummaryReimbursesTheZonesRateOnTheSales()
    {
        string tag = Tag(), area = NumericId(), dist = NumericId(), cust = NumericId(), item = NumericId(), brand = NumericId(), zone = NumericId();
        using (var conn = Db())
        {
            // The area is its own parent in AreaParentList and is mapped to Admin, which is how
            // the distributor in it reaches the admin's distributor dropdown.
            Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0)", area, "007 Area " + tag);
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, "007 Dist " + tag, area);
            // The customer carries both the octroi zone's id and its name, which feed the zone
            // dropdown and the report's zone column.
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, AreaId, OctroiZoneId, OctroiZone) VALUES (@p0, @p1, @p2, @p3, @p4)", cust, "007 Shop " + tag, area, zone, "007 Zone " + tag);
            Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p0, @p1)", cust, Admin);
            Run(conn, "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p0, @p1, @p2, @p3)", item, "007 Item " + tag, brand, "007 Brand " + tag);
            // A rate of 4 for the zone, the percentage reimbursed in the report.
            Run(conn, "INSERT INTO OctroiZoneRate (OctroiZoneId, Rate) VALUES (@p0, 4)", zone);
            Run(conn, "INSERT INTO Sales (DistributorId, CustomerId, ItemId, VoucherDate, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, @p2, '2026-03-10', 10, 50)", dist, cust, item);
            // A second sale in April, outside the posted dates, which must not add to March's 10.
            Run(conn, "INSERT INTO Sales (DistributorId, CustomerId, ItemId, VoucherDate, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, @p2, '2026-04-10', 99, 50)", dist, cust, item);
        }
        using var browser = await OpenFromMenu("35.000", "1072.000", "OctroiReimbSummary.aspx");
        Assert.Contains($"<option value=\"{dist}\">007 Dist {tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{zone}\">007 Zone {tag}</option>", browser.Html);

        var page = await browser.Post("btnGenerate", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026"));
        // March's 10 at 50 is 500, and 4 % of it is reimbursed; April's sale is out of the dates.
        var row = Regex.Match(page, "<tr[^>]*>(?:(?!</tr>).)*007 Dist " + tag + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
        // Each cell's text is taken trimmed, with a trailing dot-and-zeros removed so that 500.00
        // compares as 500. The expected cells are distributor, zone, quantity 10, value 10 × 50 =
        // 500, rate 4 and reimbursement 4 % of 500 = 20.
        var cells = Regex.Matches(row, "<td[^>]*>\\s*([^<]*?)\\s*</td>");
        Assert.Equal(new[] { "007 Dist " + tag, "007 Zone " + tag, "10", "500", "4", "20" }, System.Linq.Enumerable.Select(cells, c => Regex.Replace(c.Groups[1].Value, "\\.0+$", "")));
        Assert.Contains("name=\"btnExcel\"", page);
        // The export post repeats every filter field along with the button, and the file name is
        // taken from the window.open script in the answer.
        var file = Regex.Match(await browser.Post("btnExcel", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026")),
            @"window\.open\('([^']*_OctroiReimbSummary_[^']*)'").Groups[1].Value;
        // SheetText reads the downloaded workbook's text, and the zone's name must appear as a
        // whole cell between > and <.
        Assert.Contains(">007 Zone " + tag + "<", Browser.SheetText(await browser.Download(file)));
    }

    // A root area of the admin's on a level of its own, and the level that follows it.
    static (string Root, string NextLevel) MakeRootArea(string tag)
    {
        // Level ids are the last ten digits of a NumericId; for example, 000001234567890 gives
        // 1234567890.
        string root = NumericId(), level = NumericId().Substring(5), next = NumericId().Substring(5);
        // SeqNo is drawn from 100000 to 899999, and the city level gets seq + 1, so it is the
        // level right after this test's state level.
        int seq = Random.Shared.Next(100000, 900000);
        using var conn = Db();
        Run(conn, "INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, @p2)", level, "007 State " + tag, seq);
        Run(conn, "INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, @p2)", next, "007 City " + tag, seq + 1);
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, @p1)", root, "007 Root " + tag);
        // An empty ParentId makes the root a top area on the state level.
        Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, '', @p1, 1)", root, level);
        // AreaParentId lists the ancestors and the area itself, each followed by a comma; for a
        // root that is just its own id and a comma.
        Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", root, "007 Root " + tag, root + ",");
        Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, root);
        return (root, next);
    }

    [Fact]
    public async Task AddAreaPutsTheNewAreaUnderItsParentOnTheNextLevel()
    {
        var tag = Tag();
        var (root, next) = MakeRootArea(tag);
        // An empty ID in the address opens the page for a new area.
        using var browser = await OpenFromMenu("10.000", "1073.000", "AddNewArea.aspx?Group=AREA&ID=");
        Assert.Contains($"<option value=\"{root}\">007 Root {tag}</option>", browser.Html);

        // Choosing the parent shows the level that follows the parent's.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlParent"), ("ddlParent", root));
        Assert.Contains($"007 City {tag}</span>", page);

        // Name, alias and ERP code all carry the tag, because the page makes the new area's id and
        // the test must find the area by these texts.
        page = await browser.Post("btnAdd", ("txtName", "007 Town " + tag), ("txtAlias", "007T" + tag), ("txtErpCode", "E007" + tag), ("ddlParent", root));
        Assert.Contains("self.window.close()", page);
        using var conn = Db();
        var id = (string)Run(conn, "SELECT Id FROM SubGroupMaster WHERE GroupId = 'AREA' AND Alias = @p0 AND Name = @p1 AND ERPCode = @p2", "007T" + tag, "007 Town " + tag, "E007" + tag);
        // The new area must sit under the root on the city level, the level right after the
        // root's.
        Assert.Equal(next, Run(conn, "SELECT LevelId FROM AreaTree WHERE AreaId = @p0 AND ParentId = @p1", id, root));
        var parents = (string)Run(conn, "SELECT AreaParentId FROM AreaParentList WHERE AreaId = @p0", id);
        // The new area's parent list must hold both the root and its own id, each followed by a
        // comma.
        Assert.Contains(root + ",", parents);
        Assert.Contains(id + ",", parents);
    }

    [Fact]
    public async Task AddAreaWantsAParent()
    {
        using var browser = await OpenFromMenu("10.000", "1073.000", "AddNewArea.aspx?Group=AREA&ID=");
        // The parent dropdown posts its prompt text, and the page must refuse the add with its
        // message.
        var page = await browser.Post("btnAdd", ("txtName", "007 Nowhere"), ("txtAlias", "007N" + Tag()), ("txtErpCode", "E007" + Tag()), ("ddlParent", "Select Parent"));
        Assert.Contains("Please select the Parent", page);
    }

    [Fact]
    public async Task DeletingAnAreaUnderAnAliasThatNoAreaHasDeletesNoArea()
    {
        var tag = Tag();
        var (root, next) = MakeRootArea(tag);
        var ward = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, @p1)", ward, "007 Ward " + tag);
            // The ward sits under the root on the next level, and its parent list names the root
            // and then itself.
            Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 1)", ward, root, next);
            Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", ward, "007 Ward " + tag, root + "," + ward + ",");
        }
        using var browser = await OpenFromMenu("10.000", "1073.000", "AddNewArea.aspx?Group=AREA&ID=");
        // With an ID, name, parent, alias, level name and ERP code in the address, the page opens
        // the area for editing and offers Delete.
        var page = await browser.Open($"AddNewArea.aspx?Group=AREA&ID={ward}&Name=007 Ward {tag}&ParentId={root}&Alias=007 Ward {tag}&LevelId=007 City {tag}&ERPCode=007 Ward {tag}");
        Assert.Contains("name=\"btnDelete\"", page);

        // The alias box edited to one that no area has: the delete finds no area, and deletes none.
        await browser.Post("btnDelete", ("txtAlias", "007 Nowhere " + tag));
        // Both the root and the ward must still have exactly one AreaParentList row each after the
        // delete.
        using (var conn = Db())
            foreach (var area in new[] { root, ward })
                Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM AreaParentList WHERE AreaId = @p0", area)));
    }

    [Fact]
    public async Task CustomerLinkExcelSendsTheDistributorsLinksInASheet()
    {
        string tag = Tag(), area = NumericId(), dist = NumericId(), cust = NumericId();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0)", area, "007 Area " + tag);
            Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, "007 Dist " + tag, area);
            // The customer's area text 'North' and licence FL / 77 are what the sheet joins into
            // the party's label.
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'North', 'FL', '77')", cust, "007 Shop " + tag);
            // The link ties the distributor's own code C plus the tag to the customer through
            // TargetId.
            Run(conn, "INSERT INTO CustomerLink (DistributorId, Code, Name, LicenceType, LicenceNo, TargetId) VALUES (@p0, @p1, @p2, 'FL', '77', @p3)", dist, "C" + tag, "007 Their Shop " + tag, cust);
        }
        using var browser = await OpenFromMenu("20.000", "1079.000", "CustomerLinkExcel.aspx");
        Assert.Contains($"<option value=\"{dist}\">007 Dist {tag}</option>", browser.Html);

        // PostForFile returns the response body, which is read as a zip archive, the container of
        // an .xlsx workbook.
        var file = await browser.PostForFile("btnCreateExcel", ("ddlDistributor", dist));
        using var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(file));
        // The workbook stores cell text once in xl/sharedStrings.xml, so the strings are searched
        // there. The last expected one is the party's name joined with its area, licence number
        // and licence type by underscores, such as 007 Shop X_North_77_FL.
        var strings = new System.IO.StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
        // The link's row (distributor, code, their name, the linked party) and the parties to link to.
        foreach (var text in new[] { "007 Dist " + tag, "C" + tag, "007 Their Shop " + tag, "007 Shop " + tag, $"007 Shop {tag}_North_77_FL" })
            Assert.Contains(">" + text + "<", strings);
    }
}
