/*
 * Checks two report pages against outlets, distributors and sales seeded per test, with random ids
 * and tags so runs do not collide. The Availability Report test ticks one licence type, reads the
 * outlet count the page shows, then generates the report. It picks out the item's row and compares
 * the row's last four cells, and also checks that the Excel export contains the item. The group
 * tests post a year range and selected distributors to ExpandCollapseGrid and match the group and
 * distributor rows in the returned HTML. A distributor with no group gets "Data not found", and a
 * group name containing an apostrophe still nests.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 221: Availability Report (Reports 4170: the outlets of an area and of the licence types ticked that bought each
// item, month by month, through prAvailabilityReport) and ExpandCollapseGrid (Dashboards 4171: each distributor group's
// sales of a year with its distributors nested under it, through prDashboardDistributorGroupWiseSA). The outlets,
// distributors and sales are made here.
public class Part221Tests
{
    const string Admin = "000000000000001";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    /// <summary>
    /// A seven-digit tag that keeps names unique across runs.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, 9999999).ToString();

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // An active outlet of the admin's in the area, of the licence type, that bought the quantity of the item today.
    static void Outlet(string area, string licence, string item, int quantity)
    {
        string id = Id15();
        // The three inserts run as one batch sharing @p0, the outlet's id. The sale is dated
        // today, so it falls in the current month's columns.
        Sql("INSERT INTO PCustomer (CustomerId, Party, AreaId, LicenceTypeId, IsActive) VALUES (@p0, '221 Shop', @p1, @p2, 1);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, '1', @p3);" +
            " INSERT INTO Sales (CustomerId, ItemId, VoucherDate, SaleQuantity) VALUES (@p0, @p4, @p5, @p6)",
            id, area, licence, Admin, item, DateTime.Today.ToString("yyyy-MM-dd"), quantity);
    }

    [Fact]
    public async Task AvailabilityCountsTheOutletsOfTheTickedLicenceThatBoughtTheItem()
    {
        string tag = Tag(), area = Id15(), wine = Id15(), beer = Id15(), item = Id15();
        // The area is its own parent. Both licence types are SubGroupMaster rows of group
        // 'LICENCETYPE'.
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p1, 'LICENCETYPE', @p3), (@p2, 'LICENCETYPE', @p4);" +
            " INSERT INTO PItem (ItemId, Item) VALUES (@p5, @p6)", area, wine, beer, "221 Wine " + tag, "221 Beer " + tag, item, "221 Soap " + tag);
        Outlet(area, wine, item, 10);
        Outlet(area, wine, item, 30);
        // The beer outlet's 99 must be left out once only the wine box is ticked.
        Outlet(area, beer, item, 99);

        using var browser = await Browser.AdminOnScreen("35.000", "4170.000", "AvailabilityReport.aspx");
        // Finds the checkbox's posted name from the label carrying the wine licence's name.
        var box = Regex.Match(browser.Html, "name=\"([^\"]*chkboxLicense)\"[^>]*/><label[^>]*>221 Wine " + tag + "<").Groups[1].Value;
        Assert.NotEqual("", box);
        // Posting back with the checkbox as the event target refreshes lblCount, which should
        // count only the two wine outlets.
        var counted = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", box), (box, "on"), ("txtAreaID", area));
        Assert.Matches("id=\"lblCount\">2<", counted);
        var report = await browser.Post("btnGenerate", (box, "on"), ("txtAreaID", area));
        // The tempered pattern (?:(?!</tr>).)* keeps the match inside one table row, and
        // Singleline lets . cross line breaks.
        var row = Regex.Match(report, "<tr[^>]*>(?:(?!</tr>).)*221 Soap " + tag + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
        // The month header uses the current culture's abbreviated month name in upper case.
        var month = DateTime.Today.ToString("MMM").ToUpperInvariant();
        Assert.Contains("NO OF OUTLET PURCHASED IN " + month, report);
        var cells = Regex.Matches(row, "<td[^>]*>\\s*([^<]*?)\\s*</td>").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(new[] { "2", "20.00", "2", "20.00" }, cells.Skip(cells.Count - 4));  // this month: 2 outlets, 40 / 2 each; the year to it the same
        Assert.Contains("221 Soap " + tag, Browser.FileText(await browser.PostForPopupFile("btnExportExcel", (box, "on"), ("txtAreaID", area))));
    }

    // A distributor of the group given, checked for its division, mapped to the admin.
    static string Distributor(string name, string group)
    {
        string dist = Id15(), area = Id15();
        // The cast to object lets ?? pick DBNull.Value when group is null, since string and DBNull
        // share no other type.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, ERPCode, DistributorGroup, IsActive) VALUES (@p0, @p1, @p2, @p0, @p3, 1);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId) VALUES (@p0, '1')", dist, name, area, (object)group ?? DBNull.Value);
        return dist;
    }

    [Fact]
    public async Task GroupSalesNestTheDistributorsUnderTheirGroup()
    {
        string tag = Tag(), group = "221 Group " + tag, item = Id15();
        string north = Distributor("221 North " + tag, group), south = Distributor("221 South " + tag, group);
        // North has a 20 and a 5 inside the posted year range, and South a 10, for 35 in all.
        // South's 99 falls outside the range.
        Sql("INSERT INTO PItem (ItemId, Item) VALUES (@p0, '221 Item');" +
            " INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p1, '2020-06-10', @p0, 20), (@p1, '2021-02-10', @p0, 5), (@p2, '2020-12-01', @p0, 10), (@p2, '2022-01-01', @p0, 99)",
            item, north, south);
        using var browser = await Browser.AdminOnScreen("40.000", "4171.000", "ExpandCollapseGrid.aspx");
        Assert.Contains(">221 North " + tag + "</option>", browser.Html);
        // Reloads the current page with a hidden ddlYear input appended, so the next post carries
        // the year range.
        browser.Back(browser.Url, browser.Html + "<input type=\"hidden\" name=\"ddlYear\" value=\"2020-2021\">");
        // int.Parse drops the zero padding, so "000000123456789" is posted as "123456789".
        var page = await browser.PostSelected("btnGo", "lstDistributor", int.Parse(north).ToString(), int.Parse(south).ToString());
        // The group row shows its 2 distributors and their 35.00 total.
        Assert.Contains("<td>" + group + "</td><td>2</td><td>35.00</td>", page);
        Assert.Contains("<td>" + group + "</td><td>221 North " + tag + "</td><td>25.00</td>", page);
        Assert.Contains("Count of distributors: 2", page);
        Assert.Contains("221 South " + tag, Browser.FileText(await browser.PostForPopupFile("btExcel")));
    }

    [Fact]
    public async Task GroupSalesOfADistributorOfNoGroupAreNotFound()
    {
        // A null DistributorGroup is stored as NULL, and the selected distributor then yields no
        // group row.
        string alone = Distributor("221 Alone " + Tag(), null);
        using var browser = await Browser.AdminOnScreen("40.000", "4171.000", "ExpandCollapseGrid.aspx");
        Assert.Contains("Data not found", await browser.PostSelected("btnGo", "lstDistributor", int.Parse(alone).ToString()));
    }

    [Fact]
    public async Task GroupSalesNestTheDistributorsOfAGroupWithAnApostrophe()
    {
        // The apostrophe in the group name must pass through the query and the nesting intact.
        string tag = Tag(), item = Id15(), quote = Distributor("221 Quote " + tag, "221 O'Group " + tag);
        Sql("INSERT INTO PItem (ItemId, Item) VALUES (@p0, '221 Item'); INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p1, '2020-06-10', @p0, 20)", item, quote);
        using var browser = await Browser.AdminOnScreen("40.000", "4171.000", "ExpandCollapseGrid.aspx");
        browser.Back(browser.Url, browser.Html + "<input type=\"hidden\" name=\"ddlYear\" value=\"2020-2021\">");
        Assert.Contains("<td>221 Quote " + tag + "</td><td>20.00</td>", await browser.PostSelected("btnGo", "lstDistributor", int.Parse(quote).ToString()));
    }
}
