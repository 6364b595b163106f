using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 024: Price List Linking (Linking; the menu opens PriceListLinkingDetails.aspx?ID= for a new link) and Executive WOD
// Score Card (Reports). The price list is made on its own page (013's PriceListDetails); no page in the build makes
// distributors, salesmen, customers or sales, so the tests write those to the database stand-in.
public class Part024Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Screen(Browser browser, string group, string id, string url)
    {
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    static async Task<Browser> LoggedIn()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        return browser;
    }

    // A sales price list holding the item at 12.5, linked to a distributor from the first of this month to its end:
    // the link is saved with the page's dates and the distributor's sale of the item this month takes the list's rate.
    [Fact]
    public async Task LinkingAListToADistributorPricesItsSales()
    {
        string item = NewId(), area = NewId(), distributor = NewId(), description = "024 List " + item;
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        Run("INSERT INTO PItem (ItemId, Item, ItemAlias, IsActive) VALUES (@Id, @Name, 'P024', 1)", ("@Id", item), ("@Name", "024 Item " + item));
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @A, @A)", ("@A", area));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@D, @Name, @A, 1)", ("@D", distributor), ("@Name", "024 Distributor " + distributor), ("@A", area));
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@D, '1', @Day, @D, @I, 3)", ("@D", distributor), ("@Day", month.AddDays(1)), ("@I", item));
        using var browser = await LoggedIn();
        await Screen(browser, "10.000", "1130.000", "PriceListDetails.aspx?ID=");
        await browser.Post("btSaveDetails", ("txtDescription", description), ("ddlApplicability", "1"), ("hdfItemid", item),
            ("txtItemCode", "024 Item " + item + "(P024)"), ("txtRatePerUnit", "12.5"), ("txt_MRP", "15"));
        Assert.Contains("self.window.close()", await browser.Post("btnSave", ("txtDescription", description), ("ddlApplicability", "1")));
        var list = Convert.ToString(Run("SELECT ID FROM PriceListMaster WHERE PriceListDescription = @D", ("@D", description)));

        await Screen(browser, "20.000", "1240.000", "PriceListLinkingDetails.aspx?ID=");
        Assert.Contains($"value=\"{month:dd-MMM-yyyy}\"", browser.Html);
        Assert.Contains("Applicability : SALE", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlPriceList"), ("ddlPriceList", list)));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlGroup"), ("ddlPriceList", list), ("ddlGroup", "DISTRIBUTOR"));
        Assert.Contains($"<option value=\"{distributor}\">024 Distributor {distributor}</option>", page);
        page = await browser.Post("btnSave", ("ddlPriceList", list), ("ddlGroup", "DISTRIBUTOR"), ("ddlGroupValue", distributor));
        Assert.Contains("self.window.close()", page);

        Assert.Equal(month.AddMonths(1).AddDays(-1), Convert.ToDateTime(Run("SELECT ToDate FROM AreaPriceList WHERE PriceListID = @L AND GroupId = 'DISTRIBUTOR' AND SubGroupId = @D AND FromDate = @F",
            ("@L", list), ("@D", distributor), ("@F", month))));
        Assert.Equal(12.5m, Convert.ToDecimal(Run("SELECT PriceToStockiest FROM Sales WHERE DistributorId = @D AND ItemId = @I", ("@D", distributor), ("@I", item))));
    }

    [Fact]
    public async Task LinkingAsksForAPriceList()
    {
        using var browser = await Screen(await LoggedIn(), "20.000", "1240.000", "PriceListLinkingDetails.aspx?ID=");
        Assert.Contains("Please select Price List.", await browser.Post("btnSave", ("ddlGroup", "DISTRIBUTOR")));
    }

    // A From Date typed as a day that does not exist is refused with a message, and nothing is linked.
    [Fact]
    public async Task LinkingWithAFromDateThatIsNoDayAsksForValidDates()
    {
        string area = NewId(), distributor = NewId();
        int list = Random.Shared.Next(1000000, int.MaxValue);
        Run("INSERT INTO PriceListMaster (ID, PriceListDescription, Applicability) VALUES (@L, @Name, '1')", ("@L", list), ("@Name", "024 List " + list));
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @A, @A)", ("@A", area));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@D, @Name, @A, 1)", ("@D", distributor), ("@Name", "024 Distributor " + distributor), ("@A", area));
        using var browser = await Screen(await LoggedIn(), "20.000", "1240.000", "PriceListLinkingDetails.aspx?ID=");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlGroup"), ("ddlPriceList", list.ToString()), ("ddlGroup", "DISTRIBUTOR"));
        var page = await browser.Post("btnSave", ("ddlPriceList", list.ToString()), ("ddlGroup", "DISTRIBUTOR"), ("ddlGroupValue", distributor), ("txtFromDt", "31-Feb-2030"));
        Assert.Contains("Please enter valid From Date and To Date.", page);
        Assert.Null(Run("SELECT PriceListID FROM AreaPriceList WHERE PriceListID = @L", ("@L", list)));
    }

    // Editing a saved link (ID in the address), clearing the To Date box posts the box back: the page stays, with
    // no error page from reading the empty box as a date.
    [Fact]
    public async Task EditingALinkAndClearingItsToDateKeepsThePage()
    {
        string distributor = NewId();
        int list = Random.Shared.Next(1000000, int.MaxValue);
        Run("INSERT INTO PriceListMaster (ID, PriceListDescription, Applicability) VALUES (@L, @Name, '1')", ("@L", list), ("@Name", "024 List " + list));
        Run("INSERT INTO SubGroupMaster (Id, Name, GroupId) VALUES (@D, @Name, 'DISTRIBUTOR')", ("@D", distributor), ("@Name", "024 Distributor " + distributor));
        var id = Convert.ToString(Run("INSERT INTO AreaPriceList (GroupId, SubGroupId, PriceListID, FromDate, ToDate) VALUES ('DISTRIBUTOR', @D, @L, '2030-01-01', '2030-01-31'); SELECT SCOPE_IDENTITY()",
            ("@D", distributor), ("@L", list)));
        using var browser = await Screen(await LoggedIn(), "20.000", "1240.000", "PriceListLinkingDetails.aspx?ID=");
        Assert.Contains("value=\"31-Jan-2030\"", await browser.Open("PriceListLinkingDetails.aspx?ID=" + id));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "txtToDt"), ("txtToDt", ""));
        Assert.Contains("name=\"txtToDt\"", page);
        Assert.DoesNotContain("To date must be greater", page);
    }

    // A salesman under admin with two outlets, one of them billed this month for two brands (twice for the first): the
    // current month of the current financial year (the page's defaults) shows each brand's outlets and bills, and one of
    // the two outlets billed; the export writes the same into its sheet.
    [Fact]
    public async Task ScoreCardShowsEachBrandsOutletsAndTheSalesmansCoverage()
    {
        AreaLevels.Restore();
        var tag = "024W" + NewId();
        string salesman = NewId(), area = NewId(), billed = NewId(), idle = NewId(), first = NewId(), second = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", salesman), ("@Name", tag + " Salesman"));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@U, @P)", ("@U", salesman), ("@P", Admin));
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@A, @AN, @R, @RN)", ("@A", area), ("@AN", tag + " Beat"), ("@R", NewId()), ("@RN", tag + " Region"));
        foreach (var customer in new[] { billed, idle })
        {
            Run("INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@C, @Name, @A)", ("@C", customer), ("@Name", tag + " Outlet"), ("@A", area));
            Run("INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@C, @U)", ("@C", customer), ("@U", salesman));
        }
        foreach (var (item, brand) in new[] { (first, "A"), (second, "B") })
            Run("INSERT INTO PItem (ItemId, Item, Brand, IsActive) VALUES (@I, @I, @B, 1)", ("@I", item), ("@B", tag + " " + brand));
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        foreach (var (day, item) in new[] { (0, first), (1, first), (1, second) })
            Run("INSERT INTO Sales (CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@C, @V, @D, @I, 5)", ("@C", billed), ("@V", tag + day), ("@D", month.AddDays(day)), ("@I", item));
        using var browser = await Screen(await LoggedIn(), "35.000", "1241.000", "SelsalixMiniSalesmanScoreCards.aspx");
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlSalesman", salesman));
        var card = Regex.Match(page, "<div id=\"scoreCard\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;
        Assert.Matches($"<td>{tag} A</td><td>1</td><td>2</td><td>10(\\.0+)?</td><td>50(\\.0+)?</td>", card);
        Assert.Matches($"<td>{tag} B</td><td>1</td><td>1</td><td>5(\\.0+)?</td><td>50(\\.0+)?</td>", card);
        Assert.Matches("Total Weightage % = 50(\\.0+)?<", page);
        Assert.Contains("Universe = 2<", page);

        page = await browser.Post("btnExport", ("ddlSalesman", salesman));
        var sheet = System.Text.Encoding.UTF8.GetString(await browser.Download(Regex.Match(page, @"window\.open\('(ManualExcelsheet/[^']*)'").Groups[1].Value));
        Assert.Contains("Executive WOD Score Card", sheet);
        Assert.Contains($"<td align=left>{tag} B</td>", sheet);
        Assert.Matches("Total Weightage % = 50(\\.0+)?", sheet);
    }

    // Export before any Go in the session says there is no data instead of failing.
    [Fact]
    public async Task ScoreCardExportBeforeGoSaysDataNotFound()
    {
        AreaLevels.Restore();
        using var browser = await Screen(await LoggedIn(), "35.000", "1241.000", "SelsalixMiniSalesmanScoreCards.aspx");
        Assert.Contains("id=\"lblErrorMsg\">Data not found", await browser.Post("btnExport"));
    }

    [Fact]
    public async Task ScoreCardAsksForASalesman()
    {
        AreaLevels.Restore();
        using var browser = await Screen(await LoggedIn(), "35.000", "1241.000", "SelsalixMiniSalesmanScoreCards.aspx");
        Assert.Contains("id=\"lblErrorMsg\">Select Salesman", await browser.Post("btnGo"));
    }
}
