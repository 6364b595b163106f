/*
 * Drives report, master and administration screens end to end: each test seeds rows through Run,
 * opens a screen through the menu as the admin, posts form fields and buttons, and matches the
 * returned HTML or exported file against numbers worked out from the seeded rows. Ids from NewId
 * and names carrying a Tag value keep one run's rows apart from other data on the same pages. Most
 * tests that seed data delete it again in a finally block. Several tests depend on postback order:
 * a dropdown's autopostback is posted before the list it fills is read or used.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 285, opened from the menu: Customers On Map (Reports 4620), Pocketwise TSEwise Growth (Reports 4621:
// prPocketwiseTSEwiseGrowth, written from it), Tile Master (Administration 4622, the code of TileMaster.aspx.cs),
// Dealer wise Sales value (Reports 4623: prJALTELIODealerSales, written from it), Octroi Zone (Masters 4624), Area User
// Relevance (Masters 4627, whose rows open 099's AreaUserRelevanceDetails) and Product Tree (Masters 4628).
public class Part285Tests
{
    /// <summary>
    /// Seeded rows hang from this id: it is the ParentId of a test salesman in OrganizationTree and
    /// the UserId of the UserAreaMapping rows, which ties the data to the admin whose screens the
    /// tests open.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number from 1000000 up to int.MaxValue - 1, left-padded with zeros to 15
    /// characters: 1234567 becomes 000000001234567. Being random, ids rarely clash across runs,
    /// though a repeat is not ruled out.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Gives 285 plus seven random digits, for example 2851234567; names built from it let a regex
    /// or Contains pick this run's rows out of pages that list other data too.
    /// </summary>
    static string Tag() => "285" + Random.Shared.Next(1000000, 9999999);

    [Fact]
    public async Task CustomersOnMapOpensFromTheMenu()
    {
        // The first two arguments are the menu and screen ids in the menu's three-decimal form,
        // and the third is the page the menu should land on; only the page's form and title are
        // checked, with no data seeded.
        using var browser = await Browser.AdminOnScreen("35.000", "4620.000", "CustomersOnMap.aspx");
        Assert.Contains("<form", browser.Html);
        Assert.Contains("<title>Customers On Map</title>", browser.Html);
    }

    [Fact]
    public async Task PocketwiseGrowthComparesTheSalesmansPocketsWithTheYearBefore()
    {
        // The salesman is Type 2 and placed under Admin, his customer sits in an area that is its
        // own parent, and the customer and item share a division mapped to him, so the sales below
        // connect to him and to the pocket through those rows.
        string tag = Tag(), salesman = NewId(), area = NewId(), customer = NewId(), item = NewId(), division = NewId();
        // Three sales of one item: 10 in May 2033, 5 in February 2034 and 12 in April 2034; the
        // distributor id is a fresh NewId with no row of its own.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2);" +
            " INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p3, @p4, @p3);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@p5, @p6, @p3);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId) VALUES (@p7, @p6, @p8);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p5, @p8, @p0);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES" +
            " (@p9, '2033-05-10', @p5, @p7, 10), (@p9, '2034-02-10', @p5, @p7, 5), (@p9, '2034-04-10', @p5, @p7, 12)",
            salesman, tag + " TSE", Admin, area, tag + " Pocket", customer, tag + " Outlet", item, division, NewId());
        // The try begins after seeding, so the finally removes the rows even when an assertion
        // fails.
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4621.000", "PocketwiseTSEwiseGrowth.aspx");
            // Checks that the seeded salesman, by id and name, reaches the salesman list before
            // the report is asked for.
            Assert.Contains($"<option value=\"{salesman}\">{tag} TSE</option>", browser.Html);
            // Year 2034 and month 5 set the period the worked numbers below come from; txtAreaID
            // is posted empty.
            var page = await browser.Post("btnGenerate", ("ddlSalesman", salesman), ("ddlYear", "2034"), ("ddlMonth", "5"), ("txtAreaID", ""));
            // The year before: 10 + 5; to May: 10 then, 12 now, 20 % up.
            Assert.Matches($@"<td>{tag} Pocket</td>\s*<td>{tag} TSE</td>\s*<td>15\.00</td>\s*<td>10\.00</td>\s*<td>12\.00</td>\s*<td>20\.00</td>", page);
            // The Excel export comes back as a popup file; only the pocket name is looked for in
            // its text, not the figures.
            Assert.Contains(tag + " Pocket", Browser.FileText(await browser.PostForPopupFile("btnExportExcel", ("ddlSalesman", salesman), ("ddlYear", "2034"), ("ddlMonth", "5"))));
        }
        finally
        {
            // Rows that point at others go first: sales and the customer-division mapping before
            // the customer, then the item, the tree row, the user and the area.
            Run("DELETE FROM Sales WHERE CustomerId = @p0; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p0;" +
                " DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM OrganizationTree WHERE UserId = @p2; DELETE FROM UserMaster WHERE Id = @p2; DELETE FROM AreaParentList WHERE AreaId = @p3",
                customer, item, salesman, area);
        }
    }

    [Fact]
    public async Task TileMasterFindsTheMenusTilesByName()
    {
        // Menu 60 holds this administration screen, where the report screens in this class are
        // under 35.
        using var browser = await Browser.AdminOnScreen("60.000", "4622.000", "TileMaster.aspx");
        // The search text matches one tile's name; Octroi Zone, another tile, must drop out, which
        // shows the name filters the list.
        var page = await browser.Post("btnGo", ("txtName", "Pocketwise TSEwise"));
        Assert.Contains(">Pocketwise TSEwise Growth</a>", page);
        Assert.DoesNotContain(">Octroi Zone</a>", page);
        // The link's href holds __doPostBack with its control name between HTML-encoded quotes
        // (&#39;); the group captures that name up to the next &, from the link whose text is the
        // tile name.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Pocketwise TSEwise Growth").Groups[1].Value;
        // Posting the control name as __EVENTTARGET replays the link click; the reply carries
        // UserDetails.aspx with the tile's screen id, 4621.
        Assert.Contains("UserDetails.aspx?id=4621", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
    }

    [Fact]
    public async Task DealerSalesValuesTheDistributorsDealersSalesThisMonth()
    {
        // AreaParentId is built in SQL as top + ',' + area, a path from the admin's mapped area
        // down to the distributor's; the item's Division column is the segment name the division
        // list shows, and the dealer is a PCustomer row.
        string tag = Tag(), top = NewId(), area = NewId(), distributor = NewId(), division = NewId(), item = NewId(), dealer = NewId();
        // Both sales are dated today so they fall in the current month on whatever day the test
        // runs.
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // The two sales, 4 and 6 at a price of 2.5, come to 4 × 2.5 + 6 × 2.5 = 10 + 15 = 25.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p2, 'A', @p1 + ',' + @p2);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p3, @p4, @p2, 1);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p3, @p5, 1);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p6, 'I', @p5, @p7);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p8, @p9);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p3, @p10, @p8, @p6, 4, 2.5), (@p3, @p10, @p8, @p6, 6, 2.5)",
            Admin, top, area, distributor, tag + " Dist", division, item, tag + " Segment", dealer, tag + " Dealer", today);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4623.000", "JALTELIODealerSales.aspx");
            Assert.Contains($"<option value=\"{distributor}\">{tag} Dist</option>", browser.Html);
            // Posting ddlDistributor as __EVENTTARGET runs its autopostback, which fills the
            // division list for the chosen distributor; browser.Html then holds the refreshed page
            // checked next.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", distributor));
            Assert.Contains($"<option value=\"{division}\">{tag} Segment</option>", browser.Html);
            // The report is asked for with the distributor and division chosen above.
            var page = await browser.Post("btnGo", ("ddlDistributor", distributor), ("ddlDivision", division));
            // 10 sold at 2.5 this month.
            Assert.Matches($@"{tag} Dealer</td>\s*<td[^>]*>25\.00</td>", page);
            // The export answers with a window.open script rather than the file; the regex takes
            // the quoted URL whose name holds _Dealer_wise_Sales_value_, and Download fetches it
            // for SheetText to read.
            var file = Regex.Match(await browser.Post("btnExportExcel", ("ddlDistributor", distributor), ("ddlDivision", division)), "window.open\\('([^']*_Dealer_wise_Sales_value_[^']*)'").Groups[1].Value;
            Assert.Contains(tag + " Dealer", Browser.SheetText(await browser.Download(file)));
        }
        finally
        {
            // Sales, verification and distributor go by the distributor id, then the item, the
            // dealer, the admin's mapping to the top area and the area itself.
            Run("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM DistributorDivisionVerification WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0;" +
                " DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM PCustomer WHERE CustomerId = @p2; DELETE FROM UserAreaMapping WHERE UserAreaId = @p3; DELETE FROM AreaParentList WHERE AreaId = @p4",
                distributor, item, dealer, top, area);
        }
    }

    [Fact]
    public async Task OctroiZoneFindsTheZoneAndOpensItForEditing()
    {
        string tag = Tag(), id = NewId();
        // Both rows share the alias tag + Z, but only one is in the OCTROIZONE group; the
        // LICENCETYPE row must not show in the search, so the screen filters by group as well as
        // by alias.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OCTROIZONE', @p1, @p2), (@p3, 'LICENCETYPE', @p4, @p2)",
            id, tag + " Zone", tag + "Z", NewId(), tag + " Other");
        using var browser = await Browser.AdminOnScreen("10.000", "4624.000", "OctroiZone.aspx");
        // The name box is posted empty so the alias alone decides the match.
        var page = await browser.Post("btSearch", ("txtOctroiZoneName", ""), ("txtOctroiZoneAlias", tag + "Z"));
        Assert.Contains(">" + tag + " Zone</a>", page);
        Assert.DoesNotContain(tag + " Other", page);
        // Export comes back as a popup file and Text as a direct download, read here as UTF-8.
        Assert.Contains(tag + " Zone", Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains(tag + " Zone", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        // Clicking the zone's name leads to the shared AddNew page with the group and the zone's
        // id in the query string.
        Assert.Contains("AddNew.aspx?Group=OCTROIZONE&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
    }

    [Fact]
    public async Task AreaUserRelevanceFindsTheRepsOfARegionAndStateAndSaysWhenNoneIs()
    {
        string tag = Tag(), region = NewId(), state = NewId();
        // The settings name the State and District levels: a rep's region and state, saved by 099's Details page.
        AreaLevels.Restore();
        // The region is stored as the State level (StateId, State) and the state as the District
        // level, with AreaId equal to DistrictId; the test's ids follow that mapping, not the
        // column names.
        Run("INSERT INTO AreaLevelMaster (AreaId, StateId, State, DistrictId, District) VALUES (@p0, @p1, @p2, @p0, @p3)", state, region, tag + " Region", tag + " State");
        try
        {
            // The rep is saved through 099's details page, menu 10 screen 1992, so the master
            // screen is searched for a row made the way users make it.
            using var details = await Browser.AdminOnScreen("10.000", "1992.000", "AreaUserRelevanceDetails.aspx");
            // The region's autopostback is posted first, as a user would, so the state list is
            // filled before the insert.
            await details.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", region));
            // After saving, only the presence of btnGo in the reply is checked.
            Assert.Contains("btnGo", await details.Post("btnInsert", ("ddlRegion", region), ("ddlState", state), ("txtuser", tag + " Rep")));
            using var browser = await Browser.AdminOnScreen("10.000", "4627.000", "AreaUserRelevanceMaster.aspx");
            Assert.Contains($"<option value=\"{region}\">{tag} Region</option>", browser.Html);
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", region));
            Assert.Contains($"<option value=\"{state}\">{tag} State</option>", browser.Html);
            // txtuser holds just Rep, a part of the saved name, so the search matches on part of
            // the name.
            var page = await browser.Post("btnGo", ("ddlRegion", region), ("ddlState", state), ("txtuser", "Rep"));
            Assert.Matches($@">{tag} Rep</a>\s*</td>\s*<td>{tag} Region</td>\s*<td>{tag} State</td>", page);
            Assert.Contains(tag + " Rep", Browser.FileText(await browser.PostForPopupFile("btnExport", ("ddlRegion", region), ("ddlState", state), ("txtuser", "Rep"))));
            var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
            // The form values go with the click as well; the reply holds the details page with a
            // numeric Id.
            Assert.Matches("AreaUserRelevanceDetails.aspx\\?Id=\\d+", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("ddlRegion", region), ("ddlState", state)));
            // A name no rep has gives the Record not found.. message instead of a grid.
            Assert.Contains("Record not found..", await browser.Post("btnGo", ("ddlRegion", region), ("ddlState", state), ("txtuser", tag + " Nobody")));
        }
        finally
        {
            // The rep row is found by its region id, and the AreaLevelMaster row by the state id
            // held in AreaId.
            Run("DELETE FROM AreaUserRelevance WHERE RegionId = @p0; DELETE FROM AreaLevelMaster WHERE AreaId = @p1", region, state);
        }
    }

    // The state list filled again with every state (the region put back to its placeholder, or Reset) keeps the states' ids.
    [Fact]
    public async Task AreaUserRelevanceFindsAStateChosenFromTheWholeList()
    {
        string tag = Tag(), region = NewId(), state = NewId();
        AreaLevels.Restore();
        // Here the rep row is inserted directly, with RegionId the region and StateId the state id
        // kept in AreaId.
        Run("INSERT INTO AreaLevelMaster (AreaId, StateId, State, DistrictId, District) VALUES (@p0, @p1, @p2, @p0, @p3);" +
            " INSERT INTO AreaUserRelevance (SalesRepName, RegionId, StateId) VALUES (@p4, @p1, @p0)", state, region, tag + " Region", tag + " State", tag + " Rep");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4627.000", "AreaUserRelevanceMaster.aspx");
            // Reads the tag state's option value afresh from the current page, since each postback
            // rebuilds the list; the searches below post whatever value the rebuilt list gives.
            string State() => Regex.Match(browser.Html, $"<option value=\"([^\"]*)\">{tag} State</option>").Groups[1].Value;
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", region));
            // The placeholder value is posted with its leading space, as the region list holds it.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", " Select Region"));
            Assert.Contains($">{tag} Rep</a>", await browser.Post("btnGo", ("ddlRegion", " Select Region"), ("ddlState", State()), ("txtuser", "")));
            // btnCancle, named as the page names it, resets the form, and the same search is
            // repeated against the list it leaves.
            await browser.Post("btnCancle");
            Assert.Contains($">{tag} Rep</a>", await browser.Post("btnGo", ("ddlRegion", " Select Region"), ("ddlState", State()), ("txtuser", "")));
        }
        finally
        {
            Run("DELETE FROM AreaUserRelevance WHERE RegionId = @p0; DELETE FROM AreaLevelMaster WHERE AreaId = @p1", region, state);
        }
    }

    [Fact]
    public async Task AreaUserRelevanceSearchesAgainFromALaterPage()
    {
        string tag = Tag(), region = NewId(), state = NewId();
        AreaLevels.Restore();
        Run("INSERT INTO AreaLevelMaster (AreaId, StateId, State, DistrictId, District) VALUES (@p0, @p1, 'R', @p0, 'S')", state, region);
        // Twenty-one reps, numbered 01 to 21 with two digits so their names sort in the same order
        // as their numbers.
        for (int i = 1; i <= 21; i++)
            Run("INSERT INTO AreaUserRelevance (SalesRepName, RegionId, StateId) VALUES (@p0, @p1, @p2)", $"{tag} Rep {i:00}", region, state);
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4627.000", "AreaUserRelevanceMaster.aspx");
            // The first search is by the tag alone, so all 21 reps match.
            await browser.Post("btnGo", ("txtuser", tag));
            // The post names none as its button and drives the grid's next-page postback through
            // __EVENTTARGET dgRightNav with argument NEXT; Rep 21 shows on that page.
            Assert.Contains($">{tag} Rep 21</a>", await browser.Post("none", ("__EVENTTARGET", "dgRightNav"), ("__EVENTARGUMENT", "NEXT"), ("txtuser", tag)));
            // On the second page, a search with one page of results shows its first page.
            Assert.Contains($">{tag} Rep 01</a>", await browser.Post("btnGo", ("txtuser", tag + " Rep 01")));
        }
        finally
        {
            Run("DELETE FROM AreaUserRelevance WHERE RegionId = @p0; DELETE FROM AreaLevelMaster WHERE AreaId = @p1", region, state);
        }
    }

    [Fact]
    public async Task ProductTreeFindsTheNodesUnderAParent()
    {
        string tag = Tag(), parent = NewId(), child = NewId(), other = NewId();
        // The parent is its own parent at level 2, the child sits under it at level 3, and the
        // other node is its own parent at level 3, so it lies under no node the test chooses.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'PRODUCTHIERARCHY', @p3, 'P'), (@p1, 'PRODUCTHIERARCHY', @p4, 'C'), (@p2, 'PRODUCTHIERARCHY', @p5, 'O');" +
            " INSERT INTO ProductHierarchy (ChildId, ParentId, LevelId) VALUES (@p0, @p0, 2), (@p1, @p0, 3), (@p2, @p2, 3)",
            parent, child, other, tag + " Division", tag + " Brand", tag + " Other");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4628.000", "ProductTree.aspx");
            // The parent list shows a node's name with its level name in brackets; level 2 reads
            // as Division.
            Assert.Contains($"<option value=\"{parent}\">{tag} Division(Division)</option>", browser.Html);
            // The search text is the tag, which all three names hold, and ddlParent narrows the
            // result to nodes under the parent.
            var page = await browser.Post("btnSearch", ("txtName", tag), ("ddlParent", parent));
            // A row reads name, alias, level name and parent name; level 3 reads as Brand.
            Assert.Matches($@"<td>{tag} Brand</td>\s*<td>C</td>\s*<td>Brand</td>\s*<td>{tag} Division</td>", page);
            Assert.DoesNotContain(tag + " Other", page);
            Assert.Contains(tag + " Brand", Browser.FileText(await browser.PostForPopupFile("Export")));
            Assert.Contains(tag + " Brand", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        }
        finally
        {
            Run("DELETE FROM ProductHierarchy WHERE ChildId IN (@p0, @p1, @p2); DELETE FROM SubGroupMaster WHERE Id IN (@p0, @p1, @p2)", parent, child, other);
        }
    }

    [Fact]
    public async Task SalesAndCompetitionSalesSetsTheBrandAgainstTheIndustry()
    {
        string tag = Tag(), top = NewId(), area = NewId(), distributor = NewId(), brand = NewId(), item = NewId(), rival = NewId();
        // The competitor item is its own brand in PItemCompetition (BrandId equals ItemId), while
        // the own item's brand is a separate id named tag Brand.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p2, 'A', @p1 + ',' + @p2);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p3, 'D', @p2, 1);" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p4, 'I', @p5, @p6);" +
            " INSERT INTO PItemCompetition (ItemId, Item, BrandId, Brand) VALUES (@p7, 'R', @p7, @p8);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p3, '2035-04-10', @p4, 4), (@p3, '2035-05-10', @p4, 6);" +
            " INSERT INTO CompetitionSales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p3, '2035-05-12', @p7, 4)",
            Admin, top, area, distributor, item, brand, tag + " Brand", rival, tag + " Rival");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4631.000", "SalesAndCompetitionSalesYTDReport.aspx");
            Assert.Contains($"<option value=\"{brand}\">{tag} Brand</option>", browser.Html);
            // The range is the whole of May 2035; April's sale is outside it but inside the year
            // to date.
            var page = await browser.Post("btnGenerate", ("txtFromDt", "01-May-2035"), ("txtToDt", "31-May-2035"));
            // May: 6 of the brand and 4 of the rival, 60 % and 40 % of 10; April's 4 count in the year to date.
            Assert.Matches($@"<td[^>]*>Own</td>\s*<td[^>]*>{tag} Brand</td>\s*<td[^>]*>6\.00</td>\s*<td[^>]*>10\.00</td>\s*<td[^>]*>60\.00</td>", page);
            Assert.Matches($@"<td[^>]*>Competition</td>\s*<td[^>]*>{tag} Rival</td>\s*<td[^>]*>4\.00</td>\s*<td[^>]*>4\.00</td>\s*<td[^>]*>40\.00</td>", page);
            Assert.Contains(tag + " Rival", Browser.FileText(await browser.PostForPopupFile("Export")));
            Assert.Contains(tag + " Brand", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
            // btnGenerate0 with the brand chosen gives rows by date, where 10 May shows the own
            // brand's 6.
            page = await browser.Post("btnGenerate0", ("txtFromDt", "01-May-2035"), ("txtToDt", "31-May-2035"), ("ddlBrand", brand));
            Assert.Matches($@"<td[^>]*>10 May 2035</td>\s*<td[^>]*>Own</td>\s*<td[^>]*>{tag} Brand</td>\s*<td[^>]*>6\.00</td>", page);
        }
        finally
        {
            Run("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM CompetitionSales WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0;" +
                " DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM PItemCompetition WHERE ItemId = @p2; DELETE FROM UserAreaMapping WHERE UserAreaId = @p3; DELETE FROM AreaParentList WHERE AreaId = @p4",
                distributor, item, rival, top, area);
        }
    }

    [Fact]
    public async Task TargetVsAchievementSetsTheSalesmansTargetAgainstHisCustomersSales()
    {
        string tag = Tag(), salesman = NewId(), customer = NewId(), item = NewId(), division = NewId(), distributor = NewId();
        // Two targets for May 2036: 20 for the salesman under TargetOf 2 and 30 for the
        // distributor under TargetOf 1; each TargetDetails row picks its master's Id back by the
        // tagged name. The June sale of 7 is outside the targets' dates.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2);" +
            " INSERT INTO TargetMaster (Name, DistributionLevel, TargetOf) VALUES (@p3, 2, 2), (@p8, 1, 1);" +
            " INSERT INTO TargetDetails (TargetMasterId, EntityId, FromDate, ToDate, Target) SELECT Id, @p0, '2036-05-01', '2036-05-31', 20 FROM TargetMaster WHERE Name = @p3;" +
            " INSERT INTO TargetDetails (TargetMasterId, EntityId, FromDate, ToDate, Target) SELECT Id, @p4, '2036-05-01', '2036-05-31', 30 FROM TargetMaster WHERE Name = @p8;" +
            " INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p4, @p9, 1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p5, 'C');" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p4, @p7, @p0);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId) VALUES (@p6, 'I', @p7); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p5, @p7, @p0);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p4, '2036-05-10', @p5, @p6, 15), (@p4, '2036-06-10', @p5, @p6, 7)",
            salesman, tag + " Salesman", Admin, tag + " Target", distributor, customer, item, division, tag + " DTarget", tag + " Dist");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4632.000", "TargetVsAchievementReport.aspx");
            Assert.Contains("<option value=\"2\">Salesman</option>", browser.Html);
            // Generating before Target Of is chosen gives this message.
            Assert.Contains("Please select Target Of.", await browser.Post("btnGenerate"));
            // Fetching targets for Target Of 2 lists them as checkboxes with labels.
            var page = await browser.Post("btnFetchTarget", ("ddlTargetOf", "2"));
            // Captures the checkbox's posted name, chkTargetName$ and an index, and its value
            // attribute when present, from the box whose label is the tag target.
            var target = Regex.Match(page, "name=\"(chkTargetName\\$\\d+)\"(?: value=\"([^\"]*)\")?[^>]*/><label for=\"[^\"]*\">" + tag + " Target<");
            Assert.True(target.Success);
            // A checked box with no value attribute posts on, as HTML forms do, so on is used when
            // the group is empty.
            var (box, on) = (target.Groups[1].Value, target.Groups[2].Success ? target.Groups[2].Value : "on");
            // (the helper posts every radio button; a browser sends the checked ones: Sales, by row)
            page = await browser.Post("btnGenerate", ("ddlTargetOf", "2"), (box, on), ("rdoSales", "0"), ("rdoRowCol", "0"));
            // May's target 20 against the 15 his customer bought in May: 5 short, 75 %.
            Assert.Matches($@"{tag} Salesman</td>\s*<td[^>]*>20\.00</td>\s*<td[^>]*>15\.00</td>\s*<td[^>]*>-5\.00</td>\s*<td[^>]*>75\.00</td>", page);
            Assert.Contains(tag + " Salesman", Browser.FileText(await browser.PostForPopupFile("Export", ("ddlTargetOf", "2"), (box, on), ("rdoSales", "0"), ("rdoRowCol", "0"))));
            Assert.Contains(tag + " Salesman", Encoding.UTF8.GetString(await browser.PostForFile("Text", ("ddlTargetOf", "2"), (box, on), ("rdoSales", "0"), ("rdoRowCol", "0"))));
            // Target Of 1 lists the distributor targets; the same pattern finds the tag DTarget
            // box.
            target = Regex.Match(await browser.Post("btnFetchTarget", ("ddlTargetOf", "1")), "name=\"(chkTargetName\\$\\d+)\"(?: value=\"([^\"]*)\")?[^>]*/><label for=\"[^\"]*\">" + tag + " DTarget<");
            (box, on) = (target.Groups[1].Value, target.Groups[2].Success ? target.Groups[2].Value : "on");
            page = await browser.Post("btnGenerate", ("ddlTargetOf", "1"), (box, on), ("rdoSales", "0"), ("rdoRowCol", "0"));
            // The distributor's May target 30 against the 15 it sold in May: 15 short, 50 %.
            Assert.Matches($@"{tag} Dist</td>\s*<td[^>]*>30\.00</td>\s*<td[^>]*>15\.00</td>\s*<td[^>]*>-15\.00</td>\s*<td[^>]*>50\.00</td>", page);
        }
        finally
        {
            // TargetDetails goes by both entity ids and TargetMaster by both tagged names.
            Run("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p1;" +
                " DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p1; DELETE FROM PItem WHERE ItemId = @p2; DELETE FROM TargetDetails WHERE EntityId IN (@p3, @p0);" +
                " DELETE FROM TargetMaster WHERE Name IN (@p4, @p5); DELETE FROM OrganizationTree WHERE UserId = @p3; DELETE FROM UserMaster WHERE Id = @p3; DELETE FROM DistributorDivisionSalesman WHERE DistributorId = @p0",
                distributor, customer, item, salesman, tag + " Target", tag + " DTarget");
        }
    }
}
