/*
 * Covers two screens driven through the admin menu: the 9 LTR shipment summary and the Area Split
 * path that leads to the page linking parties to a child area. The summary tests seed
 * distributors, items and sales dated today and last month. They check the per-distributor total,
 * the per-day average and the month's projection in the grid and in both exports, and that the
 * workbook export works before the grid is shown. The area tests seed a leaf area with a customer,
 * a supplier and a distributor, add a child area, then move only some parties into it. Split with
 * no base area chosen must still open the link page, empty.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 139: 9 LTR Shipment Summary (Reports, 3440): this month's shipments (Sales) of the 9 LTR items by distributor,
// with the average a day and the month's projection; AreaCustomerSupplierLink.aspx (frmAreaCustomerSupplierLink),
// reached from 060's Area Tree Options through Area Split (179's frmAreaSplit): an area's customers, suppliers and
// distributors moved to a child area. The tests make the areas, parties, items and sales.
public class Part139Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task NineLtrSummaryShowsEachDistributorsShipmentsTillTodayAndExportsThem()
    {
        // The first distributor's name starts with "!" so it sorts ahead of the second.
        string tag = NewId().Substring(8), first = NewId(), second = NewId(), nine = NewId(), one = NewId();
        DateTime today = DateTime.Today;
        // The days of the current month feed the projection, e.g. 31 for March.
        int days = DateTime.DaysInMonth(today.Year, today.Month);
        // Only V2 should count for the second distributor: V3 is a 1 LTR item and V4 is dated last
        // month.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1), (@p2, @p3);" +
            "INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p4, 'P139 Nine', '9 LTR'), (@p5, 'P139 One', '1 LTR');" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES " +
            "(@p0, 'V1', @p6, @p4, 5), (@p2, 'V2', @p6, @p4, 30), (@p2, 'V3', @p6, @p5, 100), (@p2, 'V4', @p7, @p4, 40)",
            first, "!P139 A " + tag, second, "P139 B " + tag, nine, one, today, today.AddMonths(-1));
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('9LTRSummary.aspx')", await browser.Post("Btn-3440.000"));
        await browser.Open("9LTRSummary.aspx");
        var page = await browser.Post("btnDisplay");
        // Only this month's 9 LTR sales count: 30 till today, 30/day a day, that over the month's days.
        string perDay = (30m / today.Day).ToString("0.00"), projection = (30m / today.Day * days).ToString("0.00");
        // [^>]* lets the numeric cells carry attributes such as alignment.
        Assert.Matches($"P139 B {tag}</td><td[^>]*>30.00</td><td[^>]*>{perDay}</td><td[^>]*>{projection}</td>", page);
        var csv = Browser.FileText(await browser.PostForFile("Button1"));
        Assert.Contains($"P139 B {tag},30.00,{perDay},{projection}\n", csv);
        Assert.Contains($"!P139 A {tag},5.00,", csv);  // the report's first row (its name sorts first)
        var sheet = Browser.FileText(await browser.PostForPopupFile("Button2"));
        Assert.Contains($"P139 B {tag}", sheet);
        // The workbook shows the projection without trailing zeros, so "90.00" is looked for as
        // "90" and "12.50" as "12.5".
        Assert.Contains(projection.TrimEnd('0').TrimEnd('.'), sheet);
    }

    // An area with no area under it, and a customer, a supplier and a distributor in it (each with its user's name).
    static string AreaWithParties(string tag)
    {
        string area = NewId(), customer = NewId(), supplier = NewId(), distributor = NewId();
        // Each party's name sits on its UserMaster row as well, and each party is placed in the
        // area through its own Details row under group 'AREA'.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1);" +
            "INSERT INTO UserMaster (Id, Name) VALUES (@p2, @p5), (@p3, @p6), (@p4, @p7);" +
            "INSERT INTO PCustomer (CustomerId, Party, UserId) VALUES (@p2, @p5, @p2); INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p2, 'AREA', @p0);" +
            "INSERT INTO SupplierMaster (Id, UserId) VALUES (@p3, @p3); INSERT INTO SupplierDetails (SupplierId, GroupId, SubGroupId) VALUES (@p3, 'AREA', @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, UserId) VALUES (@p4, @p7, @p4); INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@p4, 'AREA', @p0)",
            area, "P139 Area " + tag, customer, supplier, distributor, "P139 Customer " + tag, "P139 Supplier " + tag, "P139 Distributor " + tag);
        return area;
    }

    static async Task<Browser> AreaSplit()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('AreaTreeOptions.aspx')", await browser.Post("Btn-1600.000"));
        await browser.Open("AreaTreeOptions.aspx");
        // Choosing the radio option is posted as a postback, which moves the browser to
        // AreaSplit.aspx.
        await browser.Post("__EVENTTARGET", ("rdoAreaTreeOptions", "Area Split"));
        Assert.Equal("/AreaSplit.aspx", browser.Url.AbsolutePath);
        return browser;
    }

    /// <summary>
    /// Finds the full form name of a control whose generated name ends in "$" plus the id, as
    /// controls inside a grid are named. It returns "" when nothing matches.
    /// </summary>
    static string Field(string html, string id) => Regex.Match(html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

    [Fact]
    public async Task AreaSplitAddsAChildAreaAndTheLinkPageMovesTheChosenPartiesIntoIt()
    {
        string tag = NewId().Substring(8), area = AreaWithParties(tag);
        using var browser = await AreaSplit();
        Assert.Contains("P139 Area " + tag, browser.Html);
        // The base area must be posted again with each step, since the add and the next step both
        // act on it.
        await browser.Post("btnNext", ("ddlLowestArea", area));
        await browser.Post("btnAdd", ("ddlLowestArea", area), ("txtName", "P139 Child " + tag), ("txtAlias", "P139C" + tag));
        string child = (string)Sql("SELECT Id FROM SubGroupMaster WHERE GroupId = 'AREA' AND Name = @p0", "P139 Child " + tag);
        // The new child is looked up by its name, and AreaTree must record the base area as its
        // parent.
        Assert.Equal(area, (string)Sql("SELECT ParentId FROM AreaTree WHERE AreaId = @p0", child));
        var page = await browser.Post("btnNext1", ("ddlLowestArea", area));
        Assert.Equal("/AreaCustomerSupplierLink.aspx?areaId=" + area, browser.Url.PathAndQuery);
        Assert.Contains("P139 Customer " + tag, page);
        Assert.Contains("P139 Supplier " + tag, page);
        Assert.Contains("P139 Distributor " + tag, page);
        Assert.Contains($"<option value=\"{child}\">P139 Child {tag}</option>", page);
        // The customer and the distributor are given the child; the supplier is left at "Select New Area".
        await browser.Post("btnUpdate", (Field(page, "ddlNewArea"), child), (Field(page, "ddlNewArea2"), child));
        Assert.Equal("/admn_areatree.aspx", browser.Url.AbsolutePath);
        Assert.Equal(child, (string)Sql("SELECT c.SubGroupId FROM CustomerDetails c INNER JOIN PCustomer p ON p.CustomerId = c.CustomerId WHERE p.Party = @p0", "P139 Customer " + tag));
        Assert.Equal(child, (string)Sql("SELECT d.SubGroupId FROM DistributorDetails d INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId WHERE p.Distributor = @p0", "P139 Distributor " + tag));
        // The supplier's name is reached through UserMaster, which shares the supplier's id.
        Assert.Equal(area, (string)Sql("SELECT s.SubGroupId FROM SupplierDetails s INNER JOIN UserMaster u ON u.Id = s.SupplierId WHERE u.Name = @p0", "P139 Supplier " + tag));
    }

    [Fact]
    public async Task AreaSplitWithoutABaseAreaOpensTheLinkPageEmpty()
    {
        using var browser = await AreaSplit();
        await browser.Post("btnNext");
        var page = await browser.Post("btnNext1");
        Assert.Equal("/AreaCustomerSupplierLink.aspx", browser.Url.AbsolutePath);
        // With no base area chosen, the dropdown's "Select Base Area" text is passed as the
        // areaId, URL-escaped, so it is unescaped before comparing.
        Assert.Equal("Select Base Area", Uri.UnescapeDataString(browser.Url.Query.Substring("?areaId=".Length)));
        // That text matches no area, so no party rows and none of their dropdowns appear, though
        // the Update button still does.
        Assert.DoesNotContain("ddlNewArea", page);
        Assert.Contains("btnUpdate", page);
    }

    [Fact]
    public async Task NineLtrSummaryExportsBeforeTheGridIsDisplayed()
    {
        string tag = NewId().Substring(8), distributor = NewId(), nine = NewId();
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1);" +
            "INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p2, 'P139 Nine', '9 LTR');" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'V5', @p3, @p2, 7)",
            distributor, "P139 C " + tag, nine, DateTime.Today);
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        await browser.Post("Btn-3440.000");
        await browser.Open("9LTRSummary.aspx");
        // btnDisplay is never posted, so the export must gather today's sales for itself.
        Assert.Contains($"P139 C {tag}", Browser.FileText(await browser.PostForPopupFile("Button2")));
    }
}
