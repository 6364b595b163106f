/*
 * Tests of several report, dashboard and master screens. Each test writes its own rows with random
 * ids and a tag taken from NewId, so the names it asserts on belong to this run alone. It then
 * opens the screen as the admin, posts the screen's controls and checks the HTML, a downloaded
 * file or the database. Sales builds the distributor, area, item and sales rows shared by the
 * report and dashboard tests. WithAssetLevels wraps the asset test, adding area levels and
 * settings and setting them back in a finally block. The weekly tracker test also removes, in a
 * finally block, the area mapping it gives the admin.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 170 (first half): All India Depletion Report, Distributor Weekly Tracker and Asset Reports (Reports); Dashboard
// Current Status (the content page of the Espirit master), Dashboard Sequence and Dashboard Stock And Sales (Dashboards);
// Distillery Master, Distributor Sales Settings Master and Gift Details (Masters). No built page makes distributors,
// items, sales, distilleries or favourite reports, so the tests write their own to the database stand-in.
public class Part170aTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number, zero-padded to 15 characters, used as an id.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The menu group and screen ids differ from screen to screen, so each test passes its own.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A distributor with a brand's item sold to an outlet on the dates given (quantity 5 each at 2.0).
    static (string Distributor, string Item) Sales(string tag, params string[] dates)
    {
        // The group id is a random six-digit number, unlike the other ids, which come from NewId.
        string area = NewId(), dist = NewId(), item = NewId(), brand = NewId(), group = Random.Shared.Next(100000, 999999).ToString();
        // The area is made its own parent, so it hangs under no other area until a test rewrites
        // AreaParentId.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, State, IsActive) VALUES (@p1, @p2, @p0, @p3, 1);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemGroupId, ItemGroup) VALUES (@p4, @p5, @p6, @p7, @p8, @p9)",
            area, dist, "170 Dist " + tag, "170 State " + tag, item, "170 Item " + tag, brand, "170 Brand " + tag, group, "170 Group " + tag);
        // Each date gets one sale of 5 at a price of 2, a value of 10. With no dates, only the
        // master rows are written.
        foreach (var date in dates)
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'V', @p1, '1', @p2, 5, 2)",
                dist, date, item);
        // The ids are returned so that a test can attach targets, stock or area links to the same
        // distributor and item.
        return (dist, item);
    }

    [Fact]
    public async Task AllIndiaDepletionShowsTheMonthsSalesByStateDistributorAndBrandAndExportsThem()
    {
        // Substring(8) keeps the last seven of NewId's 15 characters.
        string tag = NewId().Substring(8);
        int year = DateTime.Today.Year - 1;
        // Two March sales and one in April: March should total quantity 10 and value 2 × 5 × 2 =
        // 20, and the April row must stay out of it.
        Sales(tag, $"{year}-03-04", $"{year}-03-28", $"{year}-04-02");
        using var browser = await Screen("35.000", "3780.000", "AllIndiaDepletionReport.aspx");
        var page = await browser.Post("btnGo", ("ddlMonth", "Mar"), ("ddlYear", year.ToString()));
        // The quantity may show with or without trailing decimal zeros, so the pattern allows 10,
        // 10.0, 10.00 and so on.
        Assert.Matches($"<td>170 State {tag}</td><td>170 Dist {tag}</td><td>170 Brand {tag}</td><td>10(\\.0+)?</td><td>20.00</td>", page);
        var csv = Browser.FileText(await browser.PostForPopupFile("btnCSV"));
        Assert.Contains("State,Distributor,Brand,Quantity,Value", csv);
        Assert.Matches($"170 State {tag},170 Dist {tag},170 Brand {tag},10(\\.0+)?,20.00", csv);
    }

    [Fact]
    public async Task DistributorWeeklyTrackerShowsEachWeeksSalesAgainstTheTarget()
    {
        string tag = NewId().Substring(8), userArea = NewId();
        int year = DateTime.Today.Year - 1;
        var (dist, item) = Sales(tag, $"{year}-05-03", $"{year}-05-20");
        // The new area id is put in front of the distributor's parent list ("userArea,area") and
        // mapped to the admin, so the distributor falls under the admin's areas. The target is 100
        // for month 5 of the financial year starting with the sales' year.
        Sql("UPDATE AreaParentList SET AreaParentId = @p1 + ',' + AreaId WHERE AreaId = (SELECT AreaId FROM PDistributor WHERE DistributorId = @p0);" +
            "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p1);" +
            "INSERT INTO DistributorTarget (DistributorId, BrandId, Year, Month, Quantity, TargetType) VALUES (@p0, (SELECT BrandId FROM PItem WHERE ItemId = @p2), @p3, 5, 100, 0)",
            dist, userArea, item, $"{year}-{year + 1}");
        // The area mapping widens the admin's areas for every later test, so it is deleted
        // whatever the outcome.
        try
        {
            using var browser = await Screen("35.000", "3786.000", "DistributorWeeklyTracker.aspx");
            // The distributor is listed only because of the area mapping made above.
            Assert.Contains($"170 Dist {tag}</option>", browser.Html);
            // The year is chosen through a simulated auto-postback of ddlYear before the report is
            // generated.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlYear"), ("ddlYear", year.ToString()));
            var page = await browser.Post("btnGenerate", ("ddlDistributor", dist), ("ddlMonth", "May"));
            // Week 1 sold 5 of its 20 (25%), week 3 5 of its 25 (20%); the month 10 of 100.
            Assert.Contains($"170 Brand {tag}", page);
            // The three cells are one week's target, sale and percentage, in that order, all in
            // black font.
            Assert.Matches("<font color='Black'>20(\\.0+)?</font></td><td align=right ><font color='Black'>5(\\.0+)?</font></td><td align=right ><font color='Black'>25(\\.0+)?</font>", page);
            // The month's row: a target of 100, a sale of 10, and 10/100×100 = 10 percent.
            Assert.Matches("<font color='Black'>100</font></td><td align=right ><font color='Black'>10(\\.0+)?</font></td><td align=right ><font color='Black'>10(\\.0+)?</font>", page);
        }
        finally { Sql("DELETE FROM UserAreaMapping WHERE UserId = '000000000000001' AND UserAreaId = @p0", userArea); }
    }

    [Fact]
    public async Task DistilleryMasterFindsDistilleriesByNameAndExportsThem()
    {
        string tag = NewId().Substring(8), user = NewId(), id = NewId();
        // The distillery's name is in UserMaster, as a type 9 user; the DistilleryMaster row
        // points to it through UserId and holds the contact and alias.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 9, 1);" +
            "INSERT INTO DistilleryMaster (Id, UserId, ContactPerson, Alias) VALUES (@p2, @p0, @p3, @p4)",
            user, "170 Distillery " + tag, id, "170 Contact " + tag, "D" + tag);
        using var browser = await Screen("10.000", "3784.000", "DistilleryMaster.aspx");
        // The search is by the full name, so only this run's distillery should match.
        var page = await browser.Post("btnGo", ("txtName", "170 Distillery " + tag));
        Assert.Contains($"<td>170 Distillery {tag}</td><td>170 Contact {tag}</td><td>D{tag}</td>", page);
        Assert.Contains("170 Contact " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));  // the file the link opens is the one written
    }

    [Fact]
    public async Task DistributorSalesSettingsMasterFindsTheSettingsAndOpensThemForEdit()
    {
        string tag = NewId().Substring(8), dist = NewId();
        // The codes 1, 4, 7 and 9 are stored as they are; the list shows them as File Import,
        // Excel, Weekly and Sales.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1);" +
            "INSERT INTO DistributorSalesEntrySettings (DistributorId, ModuleType, FileType, Period, QtyEntered) VALUES (@p0, 1, 4, 7, 9)",
            dist, "170 Settings " + tag);
        using var browser = await Screen("10.000", "3785.000", "DistributorSalesSettingsMaster.aspx");
        // The period list offers 7 as Weekly, the value stored above.
        Assert.Contains("<option value=\"7\">Weekly</option>", browser.Html);
        // The file type filter 4 is posted again with each later postback, so every response lists
        // the same settings.
        var page = await browser.Post("btnGo", ("txtName", "170 Settings " + tag), ("ddlFileType", "4"));
        Assert.Contains($"170 Settings {tag}</a></td><td>File Import</td><td>Excel</td><td>Weekly</td><td>Sales</td>", page);
        // The list page's URL and HTML are kept, so the test can come back to them after the
        // details popup.
        var list = (browser.Url, page);
        // Export To Text sends the settings found as a text file.
        var text = Browser.FileText(await browser.PostForFile("Text", ("ddlFileType", "4")));
        Assert.Contains("170 Settings " + tag, text);
        // A text file must not start with a tag, as an HTML page would.
        Assert.DoesNotMatch(@"^\s*<", text);
        // The distributor's name opens its settings in 041's details popup; saved there, the list's Refresh shows them.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">170 Settings|__doPostBack\\('([^']*)',''\\)\">170 Settings");
        string target = link.Groups[1].Success ? link.Groups[1].Value : link.Groups[2].Value;
        // Posting that target answers with script that sends a window called mywin to the details
        // page; the URL is taken from that script.
        var popup = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", target), ("ddlFileType", "4")), "mywin.location.href='([^']*)'").Groups[1].Value;
        Assert.Equal("DistributorSalesSettingsDetails.aspx?id=" + dist, popup);
        Assert.Contains("<option selected=\"selected\" value=\"7\">Weekly</option>", await browser.Open(popup));
        // Changing the period from 7 to 8 and saving closes the popup window.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("ddlModuleType", "1"), ("ddlFileType", "4"), ("ddlPeriod", "8"), ("rbQtyEntered", "9")));
        // The list page is put back, so that btnSelectedRecord posts from it as the refresh after
        // the popup.
        browser.Back(list.Url, list.page);
        // The saved period 8 now shows as Monthly.
        Assert.Contains($"170 Settings {tag}</a></td><td>File Import</td><td>Excel</td><td>Monthly</td><td>Sales</td>", await browser.Post("btnSelectedRecord"));
    }

    [Fact]
    public async Task GiftDetailsAddsAGift()
    {
        // The tag keeps the name unique, so the count below sees only this gift.
        string name = "170 Gift " + NewId().Substring(8);
        using var browser = await Screen("10.000", "3787.000", "GiftDetails.aspx?id=");
        Assert.Contains("self.close()", await browser.Post("btAdd", ("txtName", name)));
        // Exactly one row means the add stored the gift once.
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM GiftMaster WHERE GiftName = @p0", name)));
    }

    [Fact]
    public async Task GiftDetailsRefusesAGiftThatExists()
    {
        string name = "170 Gift " + NewId().Substring(8);
        Sql("INSERT INTO GiftMaster (GiftName) VALUES (@p0)", name);
        using var browser = await Screen("10.000", "3787.000", "GiftDetails.aspx?id=");
        // The name is already in GiftMaster, so the add is refused.
        Assert.Contains("Gift Already Exist", await browser.Post("btAdd", ("txtName", name)));
        // The count is still 1: the refused add inserted nothing.
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM GiftMaster WHERE GiftName = @p0", name)));
    }

    [Fact]
    public async Task DashboardSequenceMovesAReportUpAndSavesTheOrder()
    {
        string tag = NewId().Substring(8), first = NewId(), second = NewId();
        // The admin's other dashboard favourites are deleted first, so the list holds just these
        // two, with display orders 1 and 2.
        Sql("DELETE FROM FavouriteReportUsers WHERE UserId = '000000000000001' AND IsDashBoard = 1;" +
            "INSERT INTO FavouriteReport (Id, ReportTitle) VALUES (@p0, @p2), (@p1, @p3);" +
            "INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard, DisplayOrder) VALUES (@p0, '000000000000001', 1, 1), (@p1, '000000000000001', 1, 2)",
            first, second, "170 First " + tag, "170 Second " + tag);
        using var browser = await Screen("40.000", "3782.000", "DashboardSequence.aspx");
        Assert.Contains($"170 First {tag} (1)", browser.Html);
        // The second report is selected and moved up; btAdd then saves the order.
        await browser.Post("btnRowsUP", ("lbDashboardSequence", second));
        var page = await browser.Post("btAdd", ("__EVENTTARGET", "btAdd"));
        // Newlines are replaced because . does not match them, and the two entries may be on
        // different lines.
        Assert.Matches($"170 Second {tag} \\(1\\).*170 First {tag} \\(2\\)", page.Replace("\n", " "));
        // The database confirms that the saved order has put the second report first.
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT DisplayOrder FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND UserId = '000000000000001'", second)));
    }

    [Fact]
    public async Task DashboardCurrentStatusShowsTheUserAndTheRecentReports()
    {
        using var browser = await Screen("40.000", "3781.000", "DashboardCurrentStatus.aspx");
        // The welcome line and the last-login line come from the page's master.
        Assert.Contains("Welcome Administrator", browser.Html);
        Assert.Contains("You Last Logged In On:", browser.Html);
        // The favourites panel: other tests' favourite dashboards may stand in it.
        Assert.Matches("Favorite List is Empty|class=\"FavoriteLinkButton\"", browser.Html);
    }

    [Fact]
    public async Task DashboardStockAndSalesShowsTheChosenDistributorsSalesAndStock()
    {
        string tag = NewId().Substring(8);
        // PDate gives today's financial year and then that year's first day; the sale and the
        // closing stock are both dated that day.
        string fyear = Convert.ToString(Sql("SELECT FYear FROM PDate WHERE Date = @p0", DateTime.Today.ToString("yyyy-MM-dd")));
        string day = Convert.ToString(Sql("SELECT CONVERT(varchar(10), MIN(Date), 120) FROM PDate WHERE FYear = @p0", fyear));
        var (dist, item) = Sales(tag, day);
        // The distributor is linked to division '1', and its closing stock of 7 is the item's
        // stock on the same day.
        Sql("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId) VALUES (@p0, '1');" +
            "INSERT INTO ClosingStock (DistributorId, ItemId, ClosingAsOnDate, ClosingStock) VALUES (@p0, @p1, @p2, 7)", dist, item, day);
        using var browser = await Screen("40.000", "3783.000", "DashboardStockAndSales.aspx");
        Assert.Contains($"170 Dist {tag}</option>", browser.Html);
        // The list box's values are the ids without leading zeros, so the id is converted to a
        // number first: "000000001234567" becomes "1234567".
        var page = await browser.PostSelected("btnGo", "lstDistributor", Convert.ToInt64(dist).ToString());
        Assert.Contains("Count of distributors: 1", page);
        // The distributor's row shows the sale of 5 and the closing stock of 7.
        Assert.Matches($"<td>170 Dist {tag}</td><td>5(\\.0+)?</td><td>7(\\.0+)?</td>", page);
    }

    // The asset reports name their area levels by the AssetRegionSequence, AssetStateSequence and AssetCitySequence
    // settings (each site's own setup; they ship as the region, the State level and the region): the test makes State and
    // City levels for the last two and puts the settings back after, and its wall bays are taken out.
    static async Task WithAssetLevels(Func<Task> test)
    {
        AreaLevels.Restore();  // the region level at AssetRegionSequence (2)
        // STATE and CITY levels with sequence numbers 9170 and 9171 are added, and the state and
        // city settings are pointed at them.
        Sql("INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000009170', 'STATE', 9170), ('0000009171', 'CITY', 9171);" +
            "UPDATE Settings SET Name = '9171' WHERE Id = 'AssetCitySequence'; UPDATE Settings SET Name = '9170' WHERE Id = 'AssetStateSequence'");
        // Whatever the test does, the finally block below removes the levels and the wall bays and
        // resets the settings.
        try { await test(); }
        finally
        {
            // Wall bays whose customer starts with "170 Outlet" are deleted, and the city and
            // state settings go back to 2 and 3.
            Sql("DELETE FROM AreaLevelSequence WHERE LevelId IN ('0000009170', '0000009171'); DELETE FROM PostedTransactionWallBay WHERE Customer LIKE '170 Outlet%';" +
                "UPDATE Settings SET Name = '2' WHERE Id = 'AssetCitySequence'; UPDATE Settings SET Name = '3' WHERE Id = 'AssetStateSequence'");  // as shipped
        }
    }

    [Fact]
    public async Task AssetReportsListTheRegionsInstallationsAndSumThePayoutByState() => await WithAssetLevels(async () =>
    {
        string tag = NewId().Substring(8), region = NewId(), state = NewId();
        // Two wall bays in one region, state and city, with payouts of 40 and 60, installed in
        // different months; only the first one's month is searched below.
        Sql("INSERT INTO PostedTransactionWallBay (AssetId, AssetType, Customer, RegionId, Region, StateId, State, CityId, City, Salesman, WallBayDescription, InstallationDate, MonthlyPayout) VALUES " +
            "(@p0, 'WallBay', @p1, @p2, @p3, @p4, @p5, @p6, @p7, 'Exec', 'Big', '2031-03-05', 40), (@p8, 'WallBay', @p9, @p2, @p3, @p4, @p5, @p6, @p7, 'Exec', 'Big', '2031-06-05', 60)",
            "A1" + tag, "170 Outlet1 " + tag, region, "170 Region " + tag, state, "170 AState " + tag, NewId(), "170 City " + tag, "A2" + tag, "170 Outlet2 " + tag);
        using var browser = await Screen("35.000", "3788.000", "AssetReports.aspx");
        // The filters show once a report is chosen.
        Assert.Contains($"<option value=\"{region}\">170 Region {tag}</option>", await browser.Post("btnInstallationListing"));
        // The search covers only the first wall bay's installation month, so A2 must be missing.
        var page = await browser.Post("btnGo", ("ddlRegion", region), ("txtFromDate", "01-Mar-2031"), ("txtToDate", "31-Mar-2031"));
        Assert.Contains($"<td>A1{tag}</td><td>170 Outlet1 {tag}</td><td>170 Region {tag}</td><td>170 AState {tag}</td><td>170 City {tag}</td>", page);
        Assert.DoesNotContain($"A2{tag}", page);
        // btnPayout switches to the payout report; its filters are posted with the next Go.
        await browser.Post("btnPayout");
        page = await browser.Post("btnGo", ("ddlRegion", region), ("ddlGroupBy", "State"));
        // Grouped by state, the one state shows 2 wall bays and a payout of 40 + 60 = 100.
        Assert.Matches($"<td>170 AState {tag}</td><td>2</td><td>100(\\.0+)?</td>", page);
    });

    // As shipped (a fresh site, the settings as shipped).
    [Fact]
    public async Task AssetReportsAskForTheGroupBy()
    {
        AreaLevels.Restore();  // the region level at AssetRegionSequence (2)
        using var browser = await Screen("35.000", "3788.000", "AssetReports.aspx");
        // The valuation report is chosen, and Go is posted without a group by.
        await browser.Post("btnAssetValuation");
        Assert.Contains("Select Group By", await browser.Post("btnGo"));
    }
}
