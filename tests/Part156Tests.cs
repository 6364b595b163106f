/*
 * Reaches four screens from the menu and checks their pages and the rows they read or write. Each
 * test inserts its own rows under ids from NewId, reaches a screen through OnTile, then opens and
 * posts to the page and reads the database back. The distributor popup must update its row by id
 * and leave an id-less row alone. The salesman target grid and the sales comparison are checked
 * cell by cell against sums of the inserted rows. NewTarget is shared by both target tests and
 * leaves the browser on the filled grid of a new target.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 156: Distributor Additional Information (Masters 3560: DistributorDetails' popup, opened with ?nID=, the
// distributor's client, warehouse and login, updated in place) and Salesman Target (Transactions 3561: a salesman's
// targets of a financial year, brand by brand, month by month from the first month of the financial year, with totals).
// No page in the build makes these rows, so the tests write their own to the database stand-in.
public class Part156Tests
{
    /// <summary>
    /// Fifteen digits, like NewId's ids; it heads the salesman's ParentIdList and is the user given
    /// the area and the distributor's division.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Next's upper bound is exclusive, so the number has 7 to 10 digits and the padded id is 15
    /// characters, e.g. 1234567 gives "000000001234567"; Substring(9) then takes its last six
    /// digits for a tag.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> OnTile(string group, string tile, string url)
    {
        // The group must be posted before its tile, as the tile's button is only answered once its
        // group is open.
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        // The tile's answer must script a go() to the page; the test then opens that url itself on
        // the same browser.
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        return browser;
    }

    [Fact]
    public async Task AdditionalInformationShowsTheDistributorsLoginAndUpdatesIt()
    {
        string dist = NewId();
        // Columns go by position; the check below reads them back as DistributorId, ClientID,
        // WarehouseID, then UserID and Password after the empty fourth.
        Run("INSERT INTO DistributorAdditionalInformation VALUES (@p0, 'C156', 'W156', '', 'U156', 'P156')", dist);
        using var browser = await OnTile("10.000", "3560.000", "DistributorAdditionalInformation.aspx?nID=");
        var page = await browser.Open("DistributorAdditionalInformation.aspx?nID=" + dist);
        Assert.Contains("value=\"C156\" name=\"txtClientId\"", page);
        Assert.Contains("value=\"U156\" name=\"txtLoginId\"", page);
        // Only the client id and password are posted, and the popup answers by closing itself.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtClientId", "C156b"), ("txtPass", "P156b")));
        // The warehouse and login were not posted, so they must still be the inserted W156 and
        // U156.
        Assert.Equal("C156b|W156|U156|P156b", Run("SELECT ClientID + '|' + WarehouseID + '|' + UserID + '|' + Password FROM DistributorAdditionalInformation WHERE DistributorId = @p0", dist));
    }

    [Fact]
    public async Task AdditionalInformationWithoutADistributorUpdatesNothing()
    {
        // "C" plus the id's last seven digits keeps the client unique, so the count below sees
        // only this row.
        string client = "C" + NewId().Substring(8);
        Run("INSERT INTO DistributorAdditionalInformation VALUES ('', @p0, 'W156', '', 'U156', 'P156')", client);
        using var browser = await OnTile("10.000", "3560.000", "DistributorAdditionalInformation.aspx?nID=");
        await browser.Open("DistributorAdditionalInformation.aspx?nID=");
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtClientId", "C156x")));
        // With no nID the update must not touch the row whose distributor id is empty: its client
        // is still the inserted one.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM DistributorAdditionalInformation WHERE ClientID = @p0", client)));
    }

    [Fact]
    public async Task SalesmanTargetShowsTheBrandsTargetsMonthByMonthWithTheirTotals()
    {
        string salesman = NewId(), customer = NewId(), division = NewId(), item = NewId(), other = NewId(), tag = "0156 " + salesman.Substring(9);
        var today = DateTime.Today;
        // The financial year starts in April: in February 2025 start is 2024 and year is
        // "2024-2025"; in May 2025 it is "2025-2026".
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        string year = start + "-" + (start + 1);
        Run("INSERT INTO UserMaster (Id, Name) VALUES (@p0, @p1)", salesman, tag + " Salesman");
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, Salesman, ParentIdList) VALUES (@p0, @p1, @p2, @p3, @p4)", customer, division, salesman, tag + " Salesman", Admin + "," + salesman);
        // The second item is its own brand, with no SalesmanTarget rows, in the salesman's
        // division.
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId) VALUES (@p0, @p1, @p2, @p3, @p4), (@p5, @p6, @p5, @p6, @p4)", item, tag + " Item", item, tag + " Brand", division, other, tag + " Other");
        // SNOP (2): April 120, May 30; AOP (3): April 500, not shown under SNOP.
        foreach (var (month, qty, type) in new[] { (4, 120, 2), (5, 30, 2), (4, 500, 3) })
            Run("INSERT INTO SalesmanTarget (UserId, ItemId, Year, Month, Quantity, TargetType) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", salesman, item, year, month, qty, type);

        using var browser = await OnTile("45.000", "3561.000", "SalesmanTarget.aspx");
        var page = await browser.Open("SalesmanTarget.aspx");
        Assert.Contains($"value=\"{salesman}\">{tag} Salesman</option>", page);
        // The current financial year is the page's default.
        Assert.Contains($"<option selected=\"selected\" value=\"{year}\">{year}</option>", page);

        // Type 2 asks for the SNOP rows only, so the AOP 500 counts nowhere below.
        page = await browser.Post("btGetTarget", ("ddlSalesMan", salesman), ("ddlYear", year), ("ddlType", "2"));
        Assert.Contains("<td>Apr</td><td>May</td>", page);
        // June has no row and shows blank; the brand's total is 120 + 30 = 150.
        Assert.Matches(@">Target</a>\s*</td>" + Browser.Cells(tag + " Brand", "120", "30", "&nbsp;") + ".*" + Browser.Cells("150"), page);
        // A brand with no target yet is listed to be given one, with nothing in its months.
        Assert.Matches(@">Target</a>\s*</td>" + Browser.Cells(tag + " Other", "&nbsp;"), page);
        // Per month the totals are 120, 30 and, for June, 0 rather than blank.
        Assert.Matches(Browser.Cells("Total Target", "120", "30", "0"), page);
    }
    [Fact]
    public async Task SalesDumpComparisonSetsThisYearsSalesBesideLastYearsAndExportsThem()
    {
        string area = NewId(), dist = NewId(), item = NewId(), tag = "0156 " + area.Substring(9);
        var today = DateTime.Today;
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dist, tag + " Dist", area, tag + " Area");
        // The item's id serves as the division and brand, so the distributor's division, the
        // item's brand and the ddlBrand choice are one id.
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", dist, item, Admin);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId) VALUES (@p0, @p1, @p0, @p1, @p0)", item, tag + " Brand");
        // This year: two bills of two outlets (10 and 5 at 2); last year: 7 by this day, 3 after it.
        foreach (var (bill, date, outlet, qty) in new[] { ("V1", today, "C1", 10), ("V2", today, "C2", 5), ("L1", today.AddYears(-1), "C1", 7), ("L2", today.AddYears(-1).AddDays(1), "C1", 3) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 2)", dist, bill, date, outlet, item, qty);

        using var browser = await OnTile("35.000", "3562.000", "SalesDumpComparison.aspx");
        var page = await browser.Open("SalesDumpComparison.aspx");
        Assert.Contains($"value=\"{dist}\">{tag} Dist, {tag} Area</option>", page);
        page = await browser.Post("btSearch", ("ddlDistributor", dist), ("ddlBrand", item), ("txtAreaID", area), ("txtAreaName", tag + " Area"));
        // This year 10 + 5 = 15.000 at price 2 gives 30.000; last year to this day only L1's 7.000
        // (14.000); with the day after, 7 + 3 = 10.000 (20.000).
        Assert.Matches(Browser.Cells(dist, tag + " Dist", tag + " Area", today.ToString("yyyy-MM-dd"), "15.000", "30.000", "2", "2", "1", "1", "7.000", "14.000", "1", "1", "1", "1", "10.000", "20.000"), page);
        var file = Browser.FileText(await browser.PostForPopupFile("btnExcel"));
        Assert.Contains("Sales Dump Comparison", file);
        Assert.Contains(tag + " Dist", file);
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        // The label numbered start + 1 must come before the one numbered start, e.g. FY 2026
        // before FY 2025 in May 2025.
        Assert.Matches($"FY {start + 1}.*FY {start}", file);

        // An area with none of the user's distributors: no rows, and the export still comes with its columns.
        await browser.Post("btSearch", ("ddlDistributor", dist), ("ddlBrand", item), ("txtAreaID", NewId()), ("txtAreaName", tag + " None"));
        // The area id is new, so no distributor matches, yet the file still carries its header.
        Assert.Contains("Distributor Code", Browser.FileText(await browser.PostForPopupFile("btnExcel")));
    }

    // Target Details (Transactions 3980, pridaTia.TargetDetails, opened in its add mode) with InsertTarget, the popup
    // of its grid's rows: a whole-period target of the Total, its figure typed in the popup, put back in the grid
    // (Refresh, as the popup's script clicks it) and saved with the target.
    static async Task<(Browser, string)> NewTarget(string name)
    {
        string type = NewId();
        // A fresh target type, returned so the saved TargetType can be matched to it.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'TARGETTYPE', @p1)", type, "0156 Type " + type.Substring(9));
        var browser = await OnTile("45.000", "3980.000", "TargetDetails.aspx?ID=");
        var page = await browser.Open("TargetDetails.aspx?ID=");
        Assert.Contains("Add: New", page);
        // The smallest existing UOM id, so at least one UOMMaster row must exist.
        string uom = Convert.ToString(Run("SELECT MIN(Id) FROM UOMMaster"));
        // Period type 1 is the whole-period target; classification Total gives the grid the single
        // Total row the tests click.
        page = await browser.Post("btnFillTarget", ("txtName", name), ("ddlDistributionLevel", "1"), ("ddlTargetOf", "1"), ("ddlClassification", "Total"),
            ("ddlUOM", uom), ("ddlTargetType", type), ("rbtlPeriodType", "1"), ("rbtlFilterApp", "0"));
        Assert.Contains("<td>Target</td>", page);
        return (browser, type);
    }

    [Fact]
    public async Task TargetDetailsTakesTheTotalsTargetFromInsertTargetAndSavesIt()
    {
        string name = "0156 Target " + NewId().Substring(9);
        var (browser, type) = await NewTarget(name);
        // The postback target of the Total link; &#39; is the quote as the grid's HTML encodes it.
        var link = Regex.Match(browser.Html, @"__doPostBack\(&#39;([^&]+)&#39;[^>]*>Total<").Groups[1].Value;
        var details = browser.Url;
        // The postback answers with a script opening InsertTarget; its url is cut out of
        // mywin.location.href.
        var popup = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)), "mywin.location.href='(InsertTarget.aspx[^']*)'").Groups[1].Value;
        // The grid's url and HTML are kept so Back can return to them once the popup is done.
        var html = browser.Html;

        // The popup url can hold spaces, which are encoded before it is opened.
        var page = await browser.Open(popup.Replace(" ", "%20"));
        Assert.Contains("Target: ", page);
        Assert.Contains("getElementById('btnRefreshTarget').click()", await browser.Post("btUpdate", ("txtTar", "250")));

        browser.Back(details, html);
        // Refresh brings the popup's 250 into the grid, shown in the Total row's two cells.
        Assert.Matches(">Total</a>\\s*</td><td>250</td><td>250</td>", await browser.Post("btnRefreshTarget"));
        Assert.Contains("getElementById('btnSelectedRecord').click()", await browser.Post("btnUpdate"));
        // The saved header and detail are read as level|type|period|target; Target is cast to int,
        // so 250 reads as "250".
        Assert.Equal("1|" + type + "|1|250", Convert.ToString(Run("SELECT CAST(m.DistributionLevel AS varchar) + '|' + m.TargetType + '|' + CAST(m.DatePeriodType AS varchar) + '|' + CAST(CAST(d.Target AS int) AS varchar) FROM TargetMaster m, TargetDetails d WHERE d.TargetMasterId = m.Id AND m.Name = @p0", name)));
    }

    [Fact]
    public async Task TargetDetailsRefusesANameThatAnotherTargetHas()
    {
        string name = "0156 Target " + NewId().Substring(9);
        // A target of the same name is already there before the new one is filled in.
        Run("INSERT INTO TargetMaster (Name, DistributionLevel) VALUES (@p0, 1)", name);
        var (browser, _) = await NewTarget(name);
        // The clash is on the name typed in txtName, yet the page answers with this message.
        Assert.Contains("ERPCode Already Exist", await browser.Post("btnUpdate"));
        // Still one row: the refused save wrote nothing.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM TargetMaster WHERE Name = @p0", name)));
    }
}
