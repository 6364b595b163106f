/*
 * Tests of master, administration and report screens. Each test writes its own rows, with
 * 15-character ids from Id15 and names from Tag, opens the screen as the admin, posts its controls
 * and checks the HTML, the database or an exported file. The octroi tests find each zone's rate
 * box through Box, by the zone name shown beside it. Several tests check a refusal: a rate with
 * decimals, a size without an alias, a user with no base user chosen, and a period whose start is
 * after its end.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 170's second half, each screen opened from the menu: Octroi Zone Rate (Masters, 3790), Item Size (Masters, 3791;
// frmAddNewItemSize.aspx in its add mode), Item Class Master (Masters, 3792), Supplier Master (Masters, 3793) and User
// Split (Administration, 3794), LPPC Report (Reports, 3795). The zones, classes, suppliers and users are written to the database stand-in by the tests.
public class Part170bTests
{
    /// <summary>
    /// The user id that the LPPC test maps to its area.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// A random number, zero-padded to 15 characters: 1234567 becomes "000000001234567".
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    /// <summary>
    /// The prefix followed by a seven-digit random number, such as "170Z" followed by seven digits,
    /// so the names are unique to the run.
    /// </summary>
    static string Tag(string prefix) => prefix + Random.Shared.Next(1000000, 9999999);
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    [Fact]
    public async Task OctroiZoneRateKeepsTheRateTypedForEachZone()
    {
        string zone = Id15(), next = Id15(), tag = Tag("170Z");
        // Two zones in the OCTROIZONE group, each with the same name and alias; the second gets a
        // rate later in the test.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OCTROIZONE', @p1, @p1), (@p2, 'OCTROIZONE', @p3, @p3)", zone, tag + " A", next, tag + " B");
        using var browser = await Screen("10.000", "3790.000", "frmOctroiZoneRate.aspx");
        // Box finds the input that follows the cell holding the zone's name and returns that
        // input's name attribute, or an empty string if there is none. It reads browser.Html when
        // called, so after Open it reads the page that was opened again.
        string Box(string name) => Regex.Match(browser.Html, ">" + name + "</td><td><input[^>]*name=\"([^\"]+)\"").Groups[1].Value;
        Assert.NotEqual("", Box(tag + " A"));
        // Only the first zone's box is posted with a value.
        var page = await browser.Post("btnUpdate", (Box(tag + " A"), "7"));
        Assert.Contains("OctroiZone Rate Updated Successfully.", page);
        Assert.Equal(7m, Convert.ToDecimal(Sql("SELECT Rate FROM OctroiZoneRate WHERE OctroiZoneId = @p0", zone)));
        // Opened again, it shows the first zone's rate back; a rate typed for the next zone is saved beside it.
        await browser.Open("frmOctroiZoneRate.aspx");
        // Only the second zone's box is posted this time; the first zone's saved 7 must stay.
        await browser.Post("btnUpdate", (Box(tag + " B"), "9"));
        Assert.Equal(7m, Convert.ToDecimal(Sql("SELECT Rate FROM OctroiZoneRate WHERE OctroiZoneId = @p0", zone)));
        Assert.Equal(9m, Convert.ToDecimal(Sql("SELECT Rate FROM OctroiZoneRate WHERE OctroiZoneId = @p0", next)));
    }

    // Two zones with rates, the second given a rate with decimals that the page does not take: the update is refused
    // with a message and both zones keep the rates they had (the first zone's new rate is not kept alone).
    [Fact]
    public async Task OctroiZoneRateRefusedForOneZoneKeepsEveryZonesRate()
    {
        string zone = Id15(), next = Id15(), tag = Tag("170Z");
        // Both zones start with a rate already stored: 4 and 5.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OCTROIZONE', @p1, @p1), (@p2, 'OCTROIZONE', @p3, @p3);" +
            " INSERT INTO OctroiZoneRate (OctroiZoneId, Rate) VALUES (@p0, 4), (@p2, 5)", zone, tag + " A", next, tag + " B");
        using var browser = await Screen("10.000", "3790.000", "frmOctroiZoneRate.aspx");
        string Box(string name) => Regex.Match(browser.Html, ">" + name + "</td><td><input[^>]*name=\"([^\"]+)\"").Groups[1].Value;
        // The first zone's 6 is valid and the second zone's 2.5 is not. The checks below require
        // that neither rate is saved.
        var page = await browser.Post("btnUpdate", (Box(tag + " A"), "6"), (Box(tag + " B"), "2.5"));
        Assert.Contains("OctroiZone Rate could not be updated.", page);
        Assert.Equal(4m, Convert.ToDecimal(Sql("SELECT Rate FROM OctroiZoneRate WHERE OctroiZoneId = @p0", zone)));
        Assert.Equal(5m, Convert.ToDecimal(Sql("SELECT Rate FROM OctroiZoneRate WHERE OctroiZoneId = @p0", next)));
    }

    [Fact]
    public async Task ItemSizeAddsTheSizeAndClosesAndIsRefusedWithoutAnAlias()
    {
        string tag = Tag("170S");
        using var browser = await Screen("10.000", "3791.000", "frmAddNewItemSize.aspx?Group=ITEMSIZE&ID=");
        // An empty alias is refused: the window does not close and no row is written.
        var page = await browser.Post("btnAdd", ("txtName", tag), ("txtAlias", ""), ("txtErpCode", ""));
        Assert.DoesNotContain("window.close()", page);
        Assert.Null(Sql("SELECT Id FROM SubGroupMaster WHERE Name = @p0", tag));
        // With an alias and an ERP code the same name is saved, and the response closes the
        // window.
        page = await browser.Post("btnAdd", ("txtName", tag), ("txtAlias", tag + "A"), ("txtErpCode", "E1"));
        Assert.Contains("window.close()", page);
        var id = Sql("SELECT Id FROM SubGroupMaster WHERE GroupId = 'ITEMSIZE' AND Name = @p0 AND Alias = @p1 AND ERPCode = 'E1'", tag, tag + "A");
        Assert.NotNull(id);
        // Adding a size also writes a SizeSequence row for the new size's id.
        Assert.NotNull(Sql("SELECT Sequence FROM SizeSequence WHERE SubGroupId = @p0", id));
    }

    // Opened without an ID, the item size page shows its empty form.
    [Fact]
    public async Task ItemSizeOpensWithoutAnId()
    {
        // The page is opened straight from the menu, with no ID in the query string.
        using var browser = await Browser.AdminOnMenu();
        Assert.Contains("name=\"btnAdd\"", await browser.Open("frmAddNewItemSize.aspx?Group=ITEMSIZE"));
    }

    [Fact]
    public async Task ItemClassMasterFindsTheClassAndOpensItForEditing()
    {
        string id = Id15(), alias = Tag("170C");
        // A class and a size share the alias, so the search by alias must list the class and not
        // the size.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ITEMCLASS', @p1, @p2), (@p3, 'ITEMSIZE', @p4, @p2)", id, "Class " + alias, alias, Id15(), "Size " + alias);
        using var browser = await Screen("10.000", "3792.000", "frmItemClass.aspx");
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", alias));
        Assert.Contains(">Class " + alias + "</a>", page);
        Assert.DoesNotContain("Size " + alias, page);
        // Export answers with a window.open script; the name of the file it opens contains
        // _ItemClassMaster_, and that file is downloaded.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_ItemClassMaster_[^']*)'").Groups[1].Value;
        Assert.Contains("Class " + alias, Browser.FileText(await browser.Download(file)));
        // The text export's bytes are decoded as UTF-8.
        Assert.Contains("Class " + alias, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        // The class name is a postback link, and its encoded target is taken from the results
        // page.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Class " + alias).Groups[1].Value;
        // Following the link answers with the edit page's URL, carrying the class group and its
        // id.
        Assert.Contains("AddNew.aspx?Group=ITEMCLASS&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
    }

    [Fact]
    public async Task SupplierMasterFindsTheBranchsSuppliersAndOpensOneInItsDetails()
    {
        string tag = Tag("170P"), branch = Id15(), user = Id15(), other = Id15(), supplier = Id15(), closed = Id15();
        // An active supplier in the new branch and an inactive one in a branch id (@p8) that has
        // no SubGroupMaster row; only the first has a pin and a telephone.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p1);" +
            " INSERT INTO UserMaster (Id, Name, Pin, Telephone, Login, EmailId, IsActive) VALUES (@p2, @p3, '560001', '555', @p3, 'a@b.c', 1), (@p4, @p5, '', '', @p5, '', 0);" +
            " INSERT INTO SupplierMaster (Id, UserId, Alias, ContactPerson) VALUES (@p6, @p2, @p3, 'Ravi'), (@p7, @p4, @p5, '');" +
            " INSERT INTO SupplierDetails (SupplierId, GroupId, SubGroupId) VALUES (@p6, 'BRANCH', @p0), (@p7, 'BRANCH', @p8)",
            branch, tag + " Branch", user, tag + " Supp", other, tag + " Shut", supplier, closed, Id15());
        using var browser = await Screen("10.000", "3793.000", "SupplierMaster.aspx");
        Assert.Contains("<option value=\"" + branch + "\">" + tag + " Branch</option>", browser.Html);
        // Filtered by the branch and the tag, only the active supplier is listed, with its pin and
        // telephone cells.
        var page = await browser.Post("btnGo", ("ddlBranch", branch), ("txtName", tag), ("txtAlias", ""));
        Assert.Contains(">" + tag + " Supp</a>", page);
        Assert.Contains("<td>560001</td><td>555</td>", page);
        Assert.DoesNotContain(tag + " Shut", page);
        // Posting the branch list's prompt means no branch filter, so the inactive supplier is
        // listed as well, marked (CLOSED).
        page = await browser.Post("btnGo", ("ddlBranch", "Select Branch"), ("txtName", tag), ("txtAlias", ""));
        Assert.Contains(">" + tag + " Shut (CLOSED)</a>", page);
        // The Excel export is read from SupplierMaster.xls, the name given in the window.open
        // script.
        Assert.Contains(tag + " Supp", Browser.FileText(await browser.Download(Regex.Match(await browser.Post("Export"), "window.open\\('(SupplierMaster.xls)'").Groups[1].Value)));
        Assert.Contains(tag + " Shut", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag + " Supp").Groups[1].Value;
        // The supplier's name link leads to its details page with the supplier's id.
        Assert.Contains("SupplierDetails.aspx?id=" + supplier, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
    }

    [Fact]
    public async Task UserSplitAddsTheNewUserUnderTheBaseUser()
    {
        string tag = Tag("170U"), baseUser = Id15(), branch = Id15(), area = Id15();
        // The base user is type 2 and belongs to the new branch; the area is written so it can be
        // chosen for the new user.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p1), (@p2, 'AREA', @p3, @p3);" +
            " INSERT INTO UserMaster (Id, Name, Type, BranchId, IsActive) VALUES (@p4, @p5, 2, @p0, 1)",
            branch, tag + " Branch", area, tag + " Area", baseUser, tag + " Base");
        using var browser = await Screen("60.000", "3794.000", "UserSplit.aspx");
        Assert.Contains("<option value=\"" + baseUser + "\">" + tag + " Base</option>", browser.Html);
        // Next with a base user chosen shows the form, whose area list includes the new area.
        var page = await browser.Post("btnNext", ("ddlLowestUser", baseUser));
        Assert.Contains("<option value=\"" + area + "\">" + tag + " Area</option>", page);
        // The new user is given the branch and the area, and it is added under the chosen base
        // user.
        await browser.Post("btnAdd", ("ddlLowestUser", baseUser), ("txtName", tag + " New"), ("txtAddress", "Road 1"), ("txtPin", "560001"), ("txtTelephone", ""),
            ("txtFax", ""), ("txtLogin", tag), ("txtPassword", "pw"), ("txtType", "2"), ("txtEmail", ""), ("ddlBranch", branch), ("ddlArea", area));
        var id = Sql("SELECT Id FROM UserMaster WHERE Name = @p0 AND Login = @p1 AND BranchId = @p2 AND AreaId = @p3", tag + " New", tag, branch, area);
        Assert.NotNull(id);
        // The new user is linked in OrganizationTree with the base user as its parent.
        Assert.Equal(baseUser, Sql("SELECT ParentId FROM OrganizationTree WHERE UserId = @p0", id));
    }

    // Add while the base user list still shows its prompt: no user is made (it was linked under the prompt's text).
    [Fact]
    public async Task UserSplitAddsNoUserWhileNoBaseUserIsChosen()
    {
        string tag = Tag("170N"), baseUser = Id15(), branch = Id15(), area = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p1), (@p2, 'AREA', @p3, @p3);" +
            " INSERT INTO UserMaster (Id, Name, Type, BranchId, IsActive) VALUES (@p4, @p5, 2, @p0, 1)",
            branch, tag + " Branch", area, tag + " Area", baseUser, tag + " Base");
        using var browser = await Screen("60.000", "3794.000", "UserSplit.aspx");
        // Next is posted without choosing a base user.
        await browser.Post("btnNext");
        // The base user list still holds its prompt text, which is posted as the value.
        await browser.Post("btnAdd", ("ddlLowestUser", "Select Base User"), ("txtName", tag + " New"), ("txtAddress", "Road 1"), ("txtPin", "560001"), ("txtTelephone", ""),
            ("txtFax", ""), ("txtLogin", tag), ("txtPassword", "pw"), ("txtType", "2"), ("txtEmail", ""), ("ddlBranch", branch), ("ddlArea", area));
        // No user by that name exists after the add.
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UserMaster WHERE Name = @p0", tag + " New")));
    }

    [Fact]
    public async Task LppcReportShowsEachDistributorsLinesPerCallWeekByWeekAndRefusesAReversedPeriod()
    {
        string tag = Tag("170L"), area = Id15(), dist = Id15(), cust = Id15(), a = Id15(), b = Id15();
        // The admin is mapped to the new area, which holds the distributor. Bill V1 has two lines
        // and V2 one, both in the first week; V3 has one line in the second week.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, 'Area', @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, Area, IsActive) VALUES (@p2, @p3, 'D1', @p1, @p6, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p4, 'Outlet'); INSERT INTO PItem (ItemId, Item) VALUES (@p5, 'A'), (@p7, 'B');" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES" +
            " (@p2, 'V1', '2026-03-02', @p4, @p5, 1), (@p2, 'V1', '2026-03-02', @p4, @p7, 1), (@p2, 'V2', '2026-03-03', @p4, @p5, 1), (@p2, 'V3', '2026-03-09', @p4, @p7, 2)",
            Admin, area, dist, tag + " Dist", cust, a, tag + " Area", b);
        using var browser = await Screen("35.000", "3795.000", "LPPCReport.aspx");
        // The start of the period is after its end, so the search is refused with a message.
        var page = await browser.Post("btSearch", ("txtFromDate", "20-Mar-2026"), ("txtToDate", "01-Mar-2026"));
        Assert.Contains("From Date Must be less than To Date.", page);
        // The two-week period begins on the 1st, and the first week's column runs to the 7th.
        page = await browser.Post("btSearch", ("txtFromDate", "01-Mar-2026"), ("txtToDate", "14-Mar-2026"));
        Assert.Contains("01-Mar-2026 <br/>   TO   <br/>07-Mar-2026", page);
        // Three bills, four lines: 1.33 over the period; 3 lines on 2 bills in the first week, 1 on 1 in the second.
        Assert.Matches(tag + " Dist</td><td>1</td><td>3</td><td>4</td><td>1.33</td><td>1.50</td><td>1.00</td>", page);
        // The Excel export holds the distributor's row too.
        Assert.Contains(tag + " Dist", Browser.FileText(await browser.PostForFile("btnExcel")));
    }
}
