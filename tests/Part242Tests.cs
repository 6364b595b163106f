/*
 * Tests four screens, each against rows it writes itself through Run before opening the page with
 * the Browser helper. Every name carries a tag built from a fresh id, so the assertions match only
 * this run's rows. The placement tests take the generated input name of an item's txtPlacedCase
 * from the page by regex and post the case count under that name. They then check
 * OrderPlacedMaster and OrderPlacedDetails directly. The Add New User tests add a user under a
 * parent and confirm the OrganizationTree link and a fresh login. They then edit the user, and
 * separately check that a parent already used by a customer is refused.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 242: Distributor Customer Link Report (Reports 4250: the chosen distributors' party codes with the customers
// they are linked to, VW_DIST_LINK_CUSTOMER, and its export), Placement Details (Transactions 4251, NewPlacementDetails:
// a received order's cases still to place, placed on a distillery; 266's NewOrderPlacement opens it with the order) and
// Add New User (Administration 4252, frmAddNewUser in its add mode, whose user then logs in). No built page makes the distributors, links,
// customers, orders or distilleries, so the tests write them.
public class Part242Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task LinkReportListsTheChosenDistributorsCustomersAndExportsThem()
    {
        string area = NewId(), dist = NewId(), other = NewId(), cust = NewId(), tag = "P242 " + dist;
        // The area is its own parent and is mapped to the Admin user id.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P242 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p3, 1), (@p2, @p4, @p3, 1)", dist, tag + " Dist", other, area, tag + " Other");
        // The customer is a UserMaster row of Type 4 with a CustomerMaster row under the same id.
        // The link's TargetId points to it, and the report shows the user's name.
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 4); INSERT INTO CustomerMaster (Id, UserId) VALUES (@p0, @p0)", cust, tag + " Customer");
        // Each distributor gets one link to the same customer. Only the first is ticked, so "Other
        // Shop" must not appear.
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'C242', @p2, @p3), (@p1, 'X242', @p4, @p3)", dist, other, tag + " Their Shop", cust, tag + " Other Shop");
        using var browser = await Browser.AdminOnScreen("35.000", "4250.000", "DistributorCustomerLinkReport.aspx");
        // Finds the checkbox's generated name from the label that follows it. The page is passed
        // as the failure message so a miss shows the HTML.
        var box = Regex.Match(browser.Html, "name=\"([^\"]+chkboxDistributor)\"[^>]*>\\s*<label[^>]*>" + tag + " Dist</label>");
        Assert.True(box.Success, browser.Html);
        Assert.Contains(tag + " Other", browser.Html);
        // Only the ticked box is posted with "on", so the report covers just that distributor.
        var page = await browser.Post("btnGo", (box.Groups[1].Value, "on"));
        Assert.Contains(tag + " Their Shop", page);
        Assert.Contains(tag + " Customer", page);
        Assert.DoesNotContain(tag + " Other Shop", page);
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExcel"));
        Assert.Contains(tag + " Their Shop", sheet);
        Assert.DoesNotContain(tag + " Other Shop", sheet);
    }

    [Fact]
    public async Task PlacementSavesTheCasesPlacedAndLeavesTheRest()
    {
        string order = NewId(), item = NewId(), user = NewId(), distillery = NewId(), tag = "P242 " + order;
        Run("INSERT INTO OrderReceivedMaster (Id, IndentDate) VALUES (@p0, '2026-01-05'); INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 10)", order, item);
        Run("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p0, @p1, '750ML')", item, tag + " Item");
        // The distillery option shows the UserMaster name, but its value is the DistilleryMaster
        // id.
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 2); INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p2, @p0)", user, tag + " Distillery", distillery);
        using var browser = await Browser.AdminOnScreen("45.000", "4251.000", "NewPlacementDetails.aspx");
        Assert.Contains($"value=\"{distillery}\">{tag} Distillery</option>", browser.Html);
        // Saving before any distillery is chosen gives the "Select Distillery" prompt.
        Assert.Contains("Select Distillery", await browser.Post("btnSave"));
        var page = await browser.Open("NewPlacementDetails.aspx?ORDERID=" + order);
        // Group 1 allows the ordered quantity 10 to be shown with decimals, such as 10.00. Group 2
        // captures the case input's name.
        var row = Regex.Match(page, tag + " Item</td><td>10(\\.0+)?</td><td><input[^>]*name=\"([^\"]+txtPlacedCase)\"");
        Assert.True(row.Success, page);
        // Places 4 cases, with the date typed as dd-MMM-yyyy.
        page = await browser.Post("btnSave", ("ddlDistillery", distillery), ("txtDate", "15-Jan-2026"), ("txtRemark", tag), (row.Groups[2].Value, "4"));
        Assert.Contains("Saved Successfully", page);
        // The remark tag, together with the order and the distillery, finds this test's placement
        // master.
        var placement = Convert.ToString(Run("SELECT Id FROM OrderPlacedMaster WHERE OrderReceivedId = @p0 AND DistilleryId = @p1 AND Remarks = @p2", order, distillery, tag));
        Assert.Equal(4m, Convert.ToDecimal(Run("SELECT Qty FROM OrderPlacedDetails WHERE OrderId = @p0 AND ItemId = @p1", placement, item)));
        // After the save, the order shows 10 − 4 = 6 cases still to place.
        Assert.Matches(tag + " Item</td><td>6(\\.0+)?</td>", await browser.Open("NewPlacementDetails.aspx?ORDERID=" + order));
    }

    // An order of one item more than a page of the user's RowCount (Settings' ROWCOUNT, 20): after Add, the placement
    // still lists every item of the order and the added one.
    [Fact]
    public async Task PlacementKeepsEveryItemOfAnOrderLongerThanAPageWhenAnItemIsAdded()
    {
        string order = NewId(), extra = NewId(), tag = "P242 " + order;
        // "Item 21" is written only to PItem and not to the order, so it is the item that Add
        // brings in.
        Run("INSERT INTO OrderReceivedMaster (Id, IndentDate) VALUES (@p0, '2026-01-05'); INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p1, @p2, '750ML')", order, extra, tag + " Item 21");
        // Writes 21 order lines, Item 0 to Item 20, each with a fresh item id and 10 cases.
        for (int i = 0; i < 21; i++)
            Run("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p2, @p0, 10)", NewId(), tag + " Item " + i, order);
        using var browser = await Browser.AdminOnScreen("45.000", "4251.000", "NewPlacementDetails.aspx");
        await browser.Open("NewPlacementDetails.aspx?ORDERID=" + order);
        // Expects 21 order rows plus the added one, 22 in all, after a single Add of one case.
        Assert.Equal(22, Regex.Matches(await browser.Post("btnAdd", ("ddlItem", extra), ("txtCases", "1")), "<td>" + tag + " Item \\d+").Count);
    }

    // Item Link (212's, Linking 1930): Export To CSV before any search answers a file, not an error.
    [Fact]
    public async Task ItemLinkCsvExportBeforeAnySearchAnswersAFile()
    {
        using var browser = await Browser.AdminOnScreen("20.000", "1930.000", "ItemLink.aspx");
        // Only a non-null file answer is required here, not its contents.
        Assert.NotNull(await browser.PostForFile("BtnExportToCsv"));
    }

    // A placement dated 31 Feb: its master row is refused, so no cases are saved against it.
    [Fact]
    public async Task PlacementOnADateThatDoesNotExistSavesNoCases()
    {
        string order = NewId(), item = NewId(), user = NewId(), distillery = NewId(), tag = "P242 " + order;
        Run("INSERT INTO OrderReceivedMaster (Id, IndentDate) VALUES (@p0, '2026-01-05'); INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 10)", order, item);
        Run("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p0, @p1, '750ML')", item, tag + " Item");
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 2); INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p2, @p0)", user, tag + " Distillery", distillery);
        using var browser = await Browser.AdminOnScreen("45.000", "4251.000", "NewPlacementDetails.aspx");
        var page = await browser.Open("NewPlacementDetails.aspx?ORDERID=" + order);
        var row = Regex.Match(page, tag + " Item</td><td>10(\\.0+)?</td><td><input[^>]*name=\"([^\"]+txtPlacedCase)\"");
        Assert.True(row.Success, page);
        // 31-Feb-2026 is not a real date, so the save must report "Record not saved".
        page = await browser.Post("btnSave", ("ddlDistillery", distillery), ("txtDate", "31-Feb-2026"), ("txtRemark", tag), (row.Groups[2].Value, "4"));
        Assert.Contains("Record not saved", page);
        // The item id is fresh, so any detail row for it could only come from this failed save.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM OrderPlacedDetails WHERE ItemId = @p0", item)));
    }

    [Fact]
    public async Task AddNewUserAddsTheUserUnderItsParent()
    {
        // The login is "u242" followed by the last 6 characters of the parent id.
        string parent = NewId(), area = NewId(), login = "u242" + parent.Substring(9), tag = "P242 " + parent;
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 2)", parent, tag + " Parent");
        // The area is a SubGroupMaster row in group 'AREA', which the ddlArea posted below
        // chooses.
        Run("INSERT INTO SubGroupMaster (Id, Name, GroupId) VALUES (@p0, @p1, 'AREA')", area, tag + " Area");
        // An empty ID opens the form in add mode.
        using var browser = await Browser.AdminOnScreen("60.000", "4252.000", "frmAddNewUser.aspx?ID=");
        Assert.Contains($"value=\"{parent}\">{tag} Parent</option>", browser.Html);
        var page = await browser.Post("btnAdd", ("txtName", tag + " User"), ("txtLogin", login), ("txtPassword", "pw242"), ("txtType", "2"),
            ("ddlParent", parent), ("ddlArea", area));
        Assert.DoesNotContain("already linked", page);
        var user = Convert.ToString(Run("SELECT Id FROM UserMaster WHERE Login = @p0 AND Name = @p1 AND AreaId = @p2", login, tag + " User", area));
        // The new user's generated id must be 15 characters long.
        Assert.Equal(15, user.Length);
        Assert.Equal(parent, Convert.ToString(Run("SELECT ParentId FROM OrganizationTree WHERE UserId = @p0", user)));
        // A second browser logs in with its own session, so the new password is checked apart from
        // the admin's login.
        using var added = new Browser();
        await added.Open("Login.aspx");
        await added.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw242"));
        Assert.EndsWith("/Welcome.aspx", added.Url.AbsolutePath);

        // Reopened in its edit mode (?ID=&parentId=), a new name and parent are saved
        string other = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 2)", other, tag + " Other");
        // Opening with the user's id and parentId loads edit mode, with the stored name in
        // txtName.
        Assert.Contains($"value=\"{tag} User\"", await browser.Open($"frmAddNewUser.aspx?ID={user}&parentId={parent}"));
        await browser.Post("btnAdd", ("txtName", tag + " Renamed"), ("ddlParent", other));
        // ddlArea is not posted in the edit, yet the user keeps its area alongside the new name.
        Assert.Equal(area, Convert.ToString(Run("SELECT AreaId FROM UserMaster WHERE Id = @p0 AND Name = @p1", user, tag + " Renamed")));
        Assert.Equal(other, Convert.ToString(Run("SELECT ParentId FROM OrganizationTree WHERE UserId = @p0", user)));
    }

    [Fact]
    public async Task AddNewUserRefusesAParentThatACustomerIsLinkedWith()
    {
        string parent = NewId(), tag = "P242 " + parent;
        // A CustomerDetails row in group 'AREA' uses the parent's id as its SubGroupId. This is
        // the link that makes the form refuse the parent.
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p1, 2); INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p0, 'AREA', @p0)", parent, tag + " Linked");
        using var browser = await Browser.AdminOnScreen("60.000", "4252.000", "frmAddNewUser.aspx?ID=");
        var page = await browser.Post("btnAdd", ("txtName", tag + " User"), ("txtLogin", "r242" + parent.Substring(9)), ("txtType", "2"), ("ddlParent", parent));
        Assert.Contains("A Customer/Supplier is already linked with this parent.", page);
        // The refusal must leave no UserMaster row with the new name.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE Name = @p0", tag + " User")));
    }
}
