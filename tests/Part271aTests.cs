/*
 * Drives several web screens end to end. Each test writes its own rows under random 15-digit ids
 * and a "P271 " tag, steers the page through the Browser helper by posting form fields, and then
 * checks the returned HTML, a downloaded workbook, or the rows the screen wrote. Run and NewId are
 * shared by every test. Cell and Row read a workbook's sheet XML so that a test can find its
 * brand's row and compare cell text. In the AOP and SNOP tests the type postback comes before the
 * workbook is made, and the rows they add are deleted in finally blocks.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 271, first half: Admin Password Reset (Administration 4470: a temporary password for a login under the password
// policy, through pr_AdminResetPassword), AOP and SNOP (Transactions 4471: the financial year of an AOP, its checks before
// a workbook is made or read, and its AOP and SNOP target workbooks made, filled in and imported back), Daily Sales
// Report (Reports 4472: a salesman's month sheet of his dealers in the area and the items' sizes), Dashboard Graphs Access
// Rights (Administration 4473: a user's dashboard tabs and graphs as a tree) and Dispatch Order (Transactions 4474: the
// orders of the distributor's outlets through prDispachOrderReport, each opening its dispatch).
public class Part271aTests
{
    /// <summary>
    /// The admin's user id, used as the owner, parent or mapped user of the rows the tests write.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// The number always fits in 15 digits, so padding only adds leading zeros: 1234567 becomes
    /// "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task AdminPasswordResetGivesThePolicyUserATemporaryPasswordAndRefusesNoUser()
    {
        // The login drops the padding zeros, so id "000000001234567" gives "p2711234567".
        string user = NewId(), tag = "P271 " + user, login = "p271" + user.TrimStart('0');
        int type = Random.Shared.Next(100000, int.MaxValue);
        Run("INSERT INTO UserType (Id, UserName, UserGroup) VALUES (@p0, @p1, @p1)", type, tag + " Group");
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, EmailId) VALUES (@p0, @p1, @p2, @p3, 'p271@example.com')", user, tag + " User", login, type);
        // The policy row starts locked, with 3 false logins and no temporary password, so each of
        // these flags must change for the final check to pass.
        Run("INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED) VALUES (@p0, @p1, 'old', 0, 3, 1)", user, login);
        using var browser = await Browser.AdminOnScreen("60.000", "4470.000", "AdminPasswordReset.aspx");
        Assert.Contains(tag + " Group</option>", browser.Html);
        // A WebForms postback: __EVENTTARGET names the group dropdown, which makes the page fill
        // the user list for that group.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbAccessFor"), ("cmbAccessFor", tag + " Group"));
        Assert.Contains($"value=\"{login}\">{tag} User</option>", page);
        // "Select User " with its trailing space is the list's placeholder, and posting it must be
        // refused.
        Assert.Contains("Please select any one User to reset password", await browser.Post("btnSave", ("ddlUsers", "Select User "), ("RadioButtonListOption", "1")));
        page = await browser.Post("btnSave", ("ddlUsers", login), ("RadioButtonListOption", "1"));
        Assert.Contains("Password Reset SuccessFully.Please check email for new password.", page);
        // The seed was 0/3/1, so "1/0/0" means the reset set a temporary password, cleared the
        // false-login count and unlocked the login. Filtering on a password other than 'old'
        // proves a new one was written.
        Assert.Equal("1/0/0", Run("SELECT CONVERT(varchar(1), ISTEMPPASSWORD) + '/' + CONVERT(varchar(5), FALSELOGINCOUNT) + '/' + CONVERT(varchar(1), ISLOCKED) FROM PAASSWORDPOLICY WHERE USERID = @p0 AND CURRENTPASSWORD <> 'old'", user));
    }

    [Fact]
    public async Task AopNSnopTakesTheFinancialYearAndRefusesNoTypeNoStateAndNoFile()
    {
        using var browser = await Browser.AdminOnScreen("45.000", "4471.000", "AopNSnop.aspx");
        Assert.Contains("Select State</option>", browser.Html);
        // AOP: the year box takes the financial year (April first) of this month from PDate.
        int start = DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1;
        // Choosing type 3 by postback is what fills the year box.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlType"), ("ddlType", "3"));
        // The pattern needs value before name in the input tag. In March of year Y, start is Y-1,
        // so the box must read "Y-1-Y".
        Assert.Matches($"<input[^>]*value=\"{start}-{start + 1}\"[^>]*name=\"txtYear\"", page);
        // Type 0 means no type was chosen.
        Assert.Contains("Please select Type Properly.", await browser.Post("btnCreateExcel", ("ddlType", "0")));
        // Type 2 needs a state, so the state placeholder must be refused.
        Assert.Contains("Please select State Properly.", await browser.Post("btnCreateExcel", ("ddlType", "2"), ("ddlState", "Select State")));
        // An upload with no file name and no bytes counts as no file.
        Assert.Contains("Please Select Excel File.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
    }

    // The AOP workbook lists each state's brands a row, the months a column; the admin types a state's target of a brand
    // for the first month, the import keeps it as the state's first customer's current target (IsDelete 1) in place of
    // yesterday's, and the next workbook shows it.
    [Fact]
    public async Task AopNSnopImportsTheFilledAopWorkbookAndTheNextWorkbookShowsIt()
    {
        // The state id doubles as the area's district id, and the tag carries it so every name is
        // unique to the run.
        string area = NewId(), state = NewId(), item = NewId(), brand = NewId(), division = NewId(), customer = NewId(), tag = "P271 " + state;
        // The parent list runs admin, state, area, joined by commas.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, DistrictId, District) VALUES (@p0, @p1, @p2, @p3); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p4 + ',' + @p2 + ',' + @p0)",
            area, tag + " Area", state, tag + " State", Admin);
        // The customer sits in the area, is not transferred, and belongs to the item's division
        // under the admin.
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, BrandSequence) VALUES (@p0, @p1, @p2, @p3, @p4, 1); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, ParentIdList) VALUES (@p5, @p4, @p6); INSERT INTO PCustomer (CustomerId, Party, AreaId, Transfer) VALUES (@p5, @p7, @p8, 0)",
            item, tag + " Item", brand, tag + " Brand", division, customer, Admin, tag + " Party", area);
        // The finally block removes the setup rows even when an assertion fails.
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4471.000", "AopNSnop.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlType"), ("ddlType", "3"));
            var book = await browser.PostForPopupFile("btnCreateExcel", ("ddlType", "3"));
            // Row is looked up before filling so the typed target lands on this test's brand and
            // not another run's.
            int row = Row(book, tag + " Brand");
            // E7 heads the first month column, and the year is the year box's text, so the seeded
            // target matches the workbook's month and year.
            string month = Cell(book, "E7"), year = Regex.Match(browser.Html, "value=\"([^\"]*)\"[^>]*name=\"txtYear\"").Groups[1].Value;
            // Yesterday's target of the month is kept, as replaced (IsDelete 0).
            Run("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, Date, ItemId, TargetType, IsDelete) VALUES (@p0, @p1, @p2, @p3, 10, DATEADD(day, -1, GETDATE()), @p4, 3, 1)", customer, brand, year, month, item);
            // The workbook goes back with 25 in the brand's first-month cell of sheet1.xml.
            var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "AopNSnopExcel_AOP.xls", Part100aTests.Fill(book, "sheet1.xml", ("E" + row, "25"))));
            Assert.Contains("File imported successfully.", page);
            // The earlier target of 10, seeded as current, is now the replaced row (IsDelete 0).
            Assert.Equal(10, Run("SELECT Quantity FROM CustomerTarget WHERE CustomerId = @p0 AND IsDelete = 0", customer));
            // If month is "4", the expected text is "25/4/" followed by the year box's text, on
            // the current row of type 3.
            Assert.Equal("25/" + month + "/" + year, Run("SELECT CONVERT(varchar(9), Quantity) + '/' + CONVERT(varchar(2), Month) + '/' + Year FROM CustomerTarget WHERE CustomerId = @p0 AND BrandId = @p1 AND ItemId = @p2 AND TargetType = 3 AND IsDelete = 1", customer, brand, item));
            book = await browser.PostForPopupFile("btnCreateExcel", ("ddlType", "3"));
            // A fresh workbook reads the new current target back into the same brand's cell.
            Assert.Equal("25", Cell(book, "E" + Row(book, tag + " Brand")));
        }
        finally
        {
            // Child rows go before the item, customer and area rows they point to.
            Run("DELETE FROM CustomerTarget WHERE CustomerId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p0; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p0; DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM AreaParentList WHERE AreaId = @p2; DELETE FROM AreaLevelMaster WHERE AreaId = @p2", customer, item, area);
        }
    }

    // Imported again the same day with another target, the AOP keeps the new one as current and leaves the target it
    // replaced on an earlier day as it was.
    [Fact]
    public async Task AopNSnopReimportedTheSameDayKeepsTheReplacedTarget()
    {
        string area = NewId(), state = NewId(), item = NewId(), brand = NewId(), division = NewId(), customer = NewId(), tag = "P271 " + state;
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, DistrictId, District) VALUES (@p0, @p1, @p2, @p3); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p4 + ',' + @p2 + ',' + @p0)",
            area, tag + " Area", state, tag + " State", Admin);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, BrandSequence) VALUES (@p0, @p1, @p2, @p3, @p4, 1); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, ParentIdList) VALUES (@p5, @p4, @p6); INSERT INTO PCustomer (CustomerId, Party, AreaId, Transfer) VALUES (@p5, @p7, @p8, 0)",
            item, tag + " Item", brand, tag + " Brand", division, customer, Admin, tag + " Party", area);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4471.000", "AopNSnop.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlType"), ("ddlType", "3"));
            var book = await browser.PostForPopupFile("btnCreateExcel", ("ddlType", "3"));
            string month = Cell(book, "E7"), year = Regex.Match(browser.Html, "value=\"([^\"]*)\"[^>]*name=\"txtYear\"").Groups[1].Value;
            // Two rows are seeded: yesterday's 10 already replaced (IsDelete 0) and today's 20 as
            // current (IsDelete 1).
            Run("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, Date, ItemId, TargetType, IsDelete) VALUES (@p0, @p1, @p2, @p3, 10, DATEADD(day, -1, GETDATE()), @p4, 3, 0), (@p0, @p1, @p2, @p3, 20, GETDATE(), @p4, 3, 1)", customer, brand, year, month, item);
            var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "AopNSnopExcel_AOP.xls", Part100aTests.Fill(book, "sheet1.xml", ("E" + Row(book, tag + " Brand"), "25"))));
            Assert.Contains("File imported successfully.", page);
            // Only two rows may remain, ordered by IsDelete: "0:10,1:25". Today's 20 does not
            // survive as a replaced row, while yesterday's 10 stays as it was.
            Assert.Equal("0:10,1:25", Run("SELECT STRING_AGG(CONVERT(varchar(1), IsDelete) + ':' + CONVERT(varchar(9), Quantity), ',') WITHIN GROUP (ORDER BY IsDelete) FROM CustomerTarget WHERE CustomerId = @p0", customer));
        }
        finally
        {
            Run("DELETE FROM CustomerTarget WHERE CustomerId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p0; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p0; DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM AreaParentList WHERE AreaId = @p2; DELETE FROM AreaLevelMaster WHERE AreaId = @p2", customer, item, area);
        }
    }

    // The SNOP workbook of a state's customer lists the brands a row; the quarter's months (the three after the chosen one)
    // are open to type in, and the import keeps the target typed as the customer's current one.
    [Fact]
    public async Task AopNSnopImportsTheFilledSnopWorkbookOfTheCustomer()
    {
        string area = NewId(), state = NewId(), item = NewId(), brand = NewId(), division = NewId(), customer = NewId(), tag = "P271 " + state;
        // Unlike the AOP tests, the admin is also mapped to the area.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, DistrictId, District) VALUES (@p0, @p1, @p2, @p3); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p4 + ',' + @p2 + ',' + @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p4, @p0)",
            area, tag + " Area", state, tag + " State", Admin);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, BrandSequence) VALUES (@p0, @p1, @p2, @p3, @p4, 1); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, ParentIdList) VALUES (@p5, @p4, @p6); INSERT INTO PCustomer (CustomerId, Party, AreaId, Transfer) VALUES (@p5, @p7, @p8, 0)",
            item, tag + " Item", brand, tag + " Brand", division, customer, Admin, tag + " Party", area);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4471.000", "AopNSnop.aspx");
            // Type 2 is the SNOP workbook.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlType"), ("ddlType", "2"));
            // Posting the state back fills the customer list, which must now hold the test's
            // party.
            Assert.Contains(tag + " Party</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", state)));
            var book = await browser.PostForPopupFile("btnCreateExcel", ("ddlCustomer", customer));
            int row = Row(book, tag + " Brand");
            // Next month's number is looked up among the headings E7 to P7. In December
            // AddMonths(1) gives 1, so column headed "1" is used; First throws if no heading
            // matches.
            string month = DateTime.Today.AddMonths(1).Month.ToString(), column = "EFGHIJKLMNOP".First(c => Cell(book, c + "7") == month).ToString();
            var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "AopNSnopExcel_SNOP.xls", Part100aTests.Fill(book, "sheet1.xml", (column + row, "40"))));
            Assert.Contains("File imported successfully.", page);
            // The SNOP target is kept under TargetType 2, set apart from the AOP's 3.
            Assert.Equal(40, Run("SELECT Quantity FROM CustomerTarget WHERE CustomerId = @p0 AND BrandId = @p1 AND ItemId = @p2 AND Month = @p3 AND TargetType = 2 AND IsDelete = 1", customer, brand, item, month));
        }
        finally
        {
            // The area mapping added for SNOP is removed by area.
            Run("DELETE FROM CustomerTarget WHERE CustomerId = @p0; DELETE FROM PCustomer WHERE CustomerId = @p0; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p0; DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM UserAreaMapping WHERE UserAreaId = @p2; DELETE FROM AreaParentList WHERE AreaId = @p2; DELETE FROM AreaLevelMaster WHERE AreaId = @p2", customer, item, area);
        }
    }

    // A cell's text in the first sheet of an .xlsx workbook (a shared string, inline text or a number).
    static string Cell(byte[] xlsx, string cell)
    {
        // The text must hold the shared-strings block as well as the sheet, since both are
        // searched in it.
        string text = Browser.SheetText(xlsx);
        // Tags inside each shared string are stripped, so rich-text runs read as plain text, in
        // index order.
        var strings = Regex.Matches(Regex.Match(text, "<sst.*?</sst>", RegexOptions.Singleline).Value, "<si>(.*?)</si>", RegexOptions.Singleline).Select(m => Regex.Replace(m.Groups[1].Value, "<[^>]+>", "")).ToList();
        // Group 1 holds the cell's attributes and group 2 its body. A self-closing or missing cell
        // leaves the body empty, so the result is "".
        var c = Regex.Match(text, $"<c r=\"{cell}\"([^>]*?)(?:/>|>(.*?)</c>)", RegexOptions.Singleline);
        // Formulas are dropped and the remaining tags stripped, leaving the <v> or inline <t>
        // text, which is then HTML-decoded.
        string value = System.Net.WebUtility.HtmlDecode(Regex.Replace(c.Groups[2].Value, "<f>.*?</f>|<[^>]+>", ""));
        // With t="s" the value is an index: <v>3</v> returns shared string 3. Any other cell
        // returns its text as it is.
        return c.Groups[1].Value.Contains("t=\"s\"") ? System.Net.WebUtility.HtmlDecode(strings[int.Parse(value)]) : value;
    }

    // The row of the workbook whose D cell (the brand) holds the text.
    static int Row(byte[] xlsx, string brand)
    {
        // Data rows start at 8, below the month headings in row 7. The loop stops at the first row
        // with no D cell. Because of the post-increment, row has moved on by one when the brand
        // matches, hence row - 1.
        int row = 8;
        while (Regex.IsMatch(Browser.SheetText(xlsx), $"<c r=\"D{row}\"")) if (Cell(xlsx, "D" + row++) == brand) return row - 1;
        // Reached when no D cell holds the brand.
        throw new Exception(brand + " is not in the workbook");
    }

    [Fact]
    public async Task DailySalesReportWritesTheSalesmansDealersAndItemSizesAndRefusesNoMonth()
    {
        // The tag comes from the area id, so every name written here is unique to the run.
        string area = NewId(), salesman = NewId(), dealer = NewId(), item = NewId(), noAlias = NewId(), noSize = NewId(), noAliasSize = NewId(), size = NewId(), tag = "P271 " + area;
        // The area is its own parent, is listed in the AREA group, and is mapped to the admin. The
        // finally block removes only that mapping.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, tag + " Area", Admin);
        try
        {
            // User type 2 is the salesman and type 5 the dealer, both in the area. The salesman
            // reports to the admin, and the dealer is linked to him.
            Run("INSERT INTO UserMaster (Id, Name, Type, AreaId) VALUES (@p0, @p1, 2, @p2), (@p3, @p4, 5, @p2); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p5); INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p3, @p0)",
                salesman, tag + " Salesman", area, dealer, tag + " Dealer", Admin);
            // The aliased item's size is a SubGroupMaster row in group ITEMSIZE, joined through
            // ItemDetails.
            Run("INSERT INTO PItem (ItemId, Item, ItemAlias) VALUES (@p0, @p1, @p1); INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'ITEMSIZE', @p2); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p2, 'ITEMSIZE', @p3, @p3)",
                item, tag + " Brand", size, tag + " 750ML");
            // Items without an alias come first in the sheet's columns; items without sizes get none.
            Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1), (@p2, @p3); INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'ITEMSIZE', @p4); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p4, 'ITEMSIZE', @p5, @p5)",
                noAlias, tag + " No Alias", noSize, tag + " No Size", noAliasSize, tag + " 1L");
            using var browser = await Browser.AdminOnScreen("35.000", "4472.000", "DailySalesReport.aspx");
            Assert.Contains($"value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
            // Month 0 is refused with the screen's "Select All Controls" message.
            Assert.Contains("Select All Controls", await browser.Post("btnExport", ("ddlArea", area), ("ddlSalesman", salesman), ("ddlMonth", "0")));
            // Month 3 is exported, so the heading reads "March" joined to the current year with no
            // space.
            var file = await browser.PostForFile("btnExport", ("ddlArea", area), ("ddlSalesman", salesman), ("ddlMonth", "3"));
            var text = Browser.FileText(file);
            Assert.Contains("For The Month: March" + DateTime.Today.Year, text);
            Assert.Contains(tag + " Dealer", text);
            Assert.Contains(tag + " Brand", text);
            Assert.Contains(tag + " 750ML", text);
            Assert.Contains(tag + " 1L", text);
            // The item's alias heads its size's column (row 2 above row 3's size).
            string column = Regex.Matches(text, "<c r=\"([A-Z]+)3\"").Select(m => m.Groups[1].Value).First(c => Cell(file, c + "3") == tag + " 750ML");
            // Rows 2 and 3 of the size's column must hold the alias and the size.
            Assert.Equal(tag + " Brand", Cell(file, column + "2"));
        }
        finally { Run("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area); }
    }

    [Fact]
    public async Task DashboardGraphsAccessRightsShowsTheUsersTabsAndGraphsAndRefusesNoUser()
    {
        string user = NewId(), tag = "P271 " + user;
        int type = Random.Shared.Next(100000, int.MaxValue);
        // The group name is both UserName and UserGroup, and is the text the dropdown is posted
        // with.
        Run("INSERT INTO UserType (Id, UserName, UserGroup) VALUES (@p0, @p1, @p1); INSERT INTO UserMaster (Id, Name, Type) VALUES (@p2, @p3, @p0)", type, tag + " Group", user, tag + " User");
        // MAX(Id) over the unique tab name fetches the id the insert got. The same is done for the
        // graph below.
        var tab = Run("INSERT INTO DashboardGraphTabs (TabName, TabSequence) VALUES (@p0, 1); SELECT MAX(Id) FROM DashboardGraphTabs WHERE TabName = @p0", tag + " Tab");
        var graph = Run("INSERT INTO DashboardGraphs (GraphName) VALUES (@p0); SELECT MAX(Id) FROM DashboardGraphs WHERE GraphName = @p0", tag + " Graph");
        // The link row is what puts the tab and graph on this user's tree.
        Run("INSERT INTO UserWiseDashboardGraph (UserId, TabId, GraphId, GraphSequence) VALUES (@p0, @p1, @p2, 1)", user, tab, graph);
        using var browser = await Browser.AdminOnScreen("60.000", "4473.000", "DashboardGraphsAccessRights.aspx");
        Assert.Contains(tag + " Group</option>", browser.Html);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUserType"), ("ddlUserType", tag + " Group"));
        // An empty user box is refused.
        Assert.Contains("Please select user.", await browser.Post("btnGo", ("txtAccessRightUser", "")));
        // The user is sent both as the typed name and as the id in the hidden field.
        var page = await browser.Post("btnGo", ("txtAccessRightUser", tag + " User"), ("hdfAccessRightUserId", user));
        Assert.Contains(tag + " Tab", page);
        Assert.Contains(tag + " Graph", page);
    }

    [Fact]
    public async Task DispatchOrderListsTheOutletsOrdersAndOpensTheirDispatch()
    {
        string dist = NewId(), outlet = NewId(), tag = "P271 " + outlet;
        // The upper bound is int.MaxValue - 1, so order + 1 cannot overflow.
        int order = Random.Shared.Next(1000000, int.MaxValue - 1), invoiced = order + 1;
        Run("INSERT INTO PDistributor (DistributorId, Distributor, UserId, IsActive) VALUES (@p0, @p1, @p2, 1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p3, @p4)", dist, tag + " Dist", Admin, outlet, tag + " Outlet");
        // Both orders are two days old for the outlet and distributor, with their padded ids
        // parsed as numbers. The first has no invoice number and the second has INV271.
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, DefaultDistributorId, InvoiceNumber) VALUES (@p0, @p2, @p4, @p3, NULL), (@p1, @p2, @p4, @p3, 'INV271')",
            order, invoiced, int.Parse(outlet), int.Parse(dist), DateTime.Today.AddDays(-2));
        using var browser = await Browser.AdminOnScreen("45.000", "4474.000", "DispatchOrder.aspx");
        Assert.Contains($"value=\"{outlet}\">{tag} Outlet</option>", browser.Html);
        // The seven-day window in dd-MMM-yyyy covers both orders.
        string from = DateTime.Today.AddDays(-7).ToString("dd-MMM-yyyy"), to = DateTime.Today.ToString("dd-MMM-yyyy");
        var page = await browser.Post("btnGo", ("lstOutlet", outlet), ("txtFromDate", from), ("txtToDate", to));
        // The un-invoiced order is shown as a link to its products page.
        Assert.Contains($"DispatchOrderProducts.aspx?OrderNo={order}')>{order} </a>", page);
        Assert.Contains("INV271", page);
        // With NewOrderId ticked, only the order without an invoice number may be listed.
        page = await browser.Post("btnGo", ("lstOutlet", outlet), ("txtFromDate", from), ("txtToDate", to), ("NewOrderId", "on"));
        Assert.Contains($"OrderNo={order}'", page);
        Assert.DoesNotContain("INV271", page);
        // A window from 30 to 20 days back holds neither order.
        Assert.Contains("No Record found", await browser.Post("btnGo", ("lstOutlet", outlet), ("txtFromDate", DateTime.Today.AddDays(-30).ToString("dd-MMM-yyyy")), ("txtToDate", DateTime.Today.AddDays(-20).ToString("dd-MMM-yyyy"))));
        // The order's products page names the outlet.
        Assert.Contains(tag + " Outlet", await browser.Open($"DispatchOrderProducts.aspx?OrderNo={order}"));
    }
}
