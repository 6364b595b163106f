/*
 * Drives four web screens through the Browser helper and checks both the returned HTML and the
 * rows left in the database. Each test seeds its own data first, either as JSON files under the
 * POPORTAL_DATA folder or as rows written through Run, and keys that data with random 15-digit ids
 * and short name tags so that other tests sharing the database don't disturb it. Posts carry their
 * form fields explicitly, so fields that must survive a postback are sent again on every post.
 * Tests delete the rows and order files they created, some of them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 265: Purchase Order Approval (Transactions 4430: the purchase-order portal's orders, stubs/poportal, with the
// approve link on those awaiting this user), Add User Item Classification (Masters 4431: a classification value
// allotted to a user), Add Branch (Masters 4432: a branch added to SubGroupMaster). Its TsmSurveyEdit is tested
// with 170's TSM Survey Entry (Part170SurveyTests); its AddSchemeAdditionalRebate (the contribution items popup of 268's
// Scheme Details) through that screen.
public class Part265Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number from 1000000 up to int.MaxValue - 1, zero-padded to the 15 characters of
    /// Admin: 1234567 gives "000000001234567", whose Substring(8) is "1234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task PurchaseOrderApprovalListsThePortalsOrdersAndLinksThoseAwaitingTheUser()
    {
        // The tag is "PO265-" plus the id's last seven characters, and every order number starts
        // with it, so one search by the tag finds this test's orders only.
        string tag = "PO265-" + NewId().Substring(8), dist = NewId(), data = Environment.GetEnvironmentVariable("POPORTAL_DATA");
        // The distributor file is named by its id, and its Name is the text the listing shows in
        // the distributor column.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "distributors")).FullName, dist + ".json"), $"{{\"Code\":\"C265\",\"Name\":\"{tag} Dist\"}}");
        var orders = Directory.CreateDirectory(Path.Combine(data, "orders")).FullName;
        // Each tuple is the order-number suffix, IsApproved, NextApprovarId and NextApprovarName:
        // A waits on Admin, B waits on another user, and C, with IsApproved 2, waits on nobody.
        var files = new[] { ("A", 1, Admin, ""), ("B", 1, "000000000000002", "Approver 265"), ("C", 2, "", "") };
        var paths = new string[files.Length];
        for (int i = 0; i < files.Length; i++)
        {
            var (no, approved, next, name) = files[i];
            // The paths are kept so that the finally block deletes exactly these order files.
            paths[i] = Path.Combine(orders, Random.Shared.Next(100000, 100000000) + ".json");
            // Each order has two detail lines worth 62.00 and 6.00, so the listing's value column
            // is expected to read 68.00, and the date 15/Mar/2024 is expected to be shown as
            // 15-Mar-2024.
            File.WriteAllText(paths[i], $"{{\"Id\":1,\"DistributorId\":\"{dist}\",\"OrderDate\":\"15/Mar/2024\",\"OrderNumber\":\"{tag}{no}\",\"IsApproved\":{approved},\"NextApprovarId\":\"{next}\",\"NextApprovarName\":\"{name}\"," +
                "\"PurchaseOrderDetails\":[{\"Id\":1,\"ItemId\":\"1\",\"OrderQuantity\":\"5\",\"OrderValue\":\"62.00\"},{\"Id\":2,\"ItemId\":\"2\",\"OrderQuantity\":\"2\",\"OrderValue\":\"6.00\"}]}");
        }
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4430.000", "PurchaseOrderApprovalListing.aspx");
            // The March 2024 range contains the orders' 15 March date, so only the order-number
            // and status filters decide which rows appear.
            var page = await browser.Post("btnGo", ("txtOrderNumber", tag), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("ddlOrderStatus", "1"));
            Assert.Matches($"<td>{tag}A</td><td>15-Mar-2024</td><td>{tag} Dist</td><td>68.00</td>", page);
            Assert.Contains($"PurchaseOrderApproval.aspx?Command=Edit&amp;OrderNo={tag}A\"", page);  // awaiting this user
            Assert.Contains("Pending(Approver 265)", page);  // awaiting another
            // B is still listed, as the pending label shows, but it has no approve link because it
            // waits on another user.
            Assert.DoesNotContain($"OrderNo={tag}B\"", page);
            Assert.DoesNotContain(tag + "C", page);  // approved
            // No order number starts with the tag plus "X", so the empty-result message must
            // appear.
            page = await browser.Post("btnGo", ("txtOrderNumber", tag + "X"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("ddlOrderStatus", "0"));
            Assert.Contains("Data not found", page);
        }
        finally
        {
            // Runs even when an assertion fails, so the order files never outlive the test.
            foreach (var path in paths) File.Delete(path);
        }
    }

    [Fact]
    public async Task UserItemClassificationAllotsTheValueToTheUser()
    {
        string user = NewId(), area = NewId(), major = NewId(), item = NewId(), name = "265 Salesman " + user.Substring(8);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1)", area, name + " Area");
        // The user gets the test's own area, and the next insert places him under Admin, before
        // the admin opens the screen that is expected to offer him.
        Run("INSERT INTO UserMaster (Id, Name, Type, EmailId, AreaId) VALUES (@p0, @p1, 1, 'x@y.z', @p2)", user, name, area);
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", user, Admin);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'MAJOR', @p1)", major, "265 Major " + major);
        // This PItem row ties an item to the major, and the major is then expected among the
        // classification values once MAJOR is chosen.
        Run("INSERT INTO PItem (ItemId, Item, MajorId, Major) VALUES (@p0, '265 Item', @p1, @p2)", item, major, "265 Major " + major);

        using var browser = await Browser.AdminOnScreen("10.000", "4431.000", "UserItemClassification.aspx?ID=");
        Assert.Contains($"<option value=\"{user}\">{name}</option>", browser.Html);
        // Posting with __EVENTTARGET set to ddlClassification reproduces the dropdown's postback
        // that fills ddlClassificationValue.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlClassification"), ("ddlClassification", "MAJOR"), ("ddlUsers", user));
        Assert.Contains($"<option value=\"{major}\">265 Major {major}</option>", page);
        // Without ddlClassificationValue the save is refused with a prompt, before the valid save
        // below.
        Assert.Contains("Please select Major", await browser.Post("btSave", ("ddlUsers", user), ("ddlClassification", "MAJOR")));

        page = await browser.Post("btSave", ("ddlUsers", user), ("ddlClassification", "MAJOR"), ("ddlClassificationValue", major));
        Assert.Contains("self.window.close()", page);
        // The SELECT joins Type and GroupId into one string, so a single assertion checks both
        // columns.
        Assert.Equal("1|MAJOR", Run("SELECT CAST(Type AS varchar) + '|' + GroupId FROM UserItemClassification WHERE UserId = @p0 AND ClassificationId = @p1", user, major));
        // Reopened on its ID (the list's ID column), the edit shows the value and Update keeps it
        var id = Convert.ToString(Run("SELECT ID FROM UserItemClassification WHERE UserId = @p0", user));
        Assert.Contains($"<option selected=\"selected\" value=\"{major}\">", await browser.Open("UserItemClassification.aspx?ID=" + id));
        // No fields are posted, so the save has to keep the value the reopened form already shows,
        // and the next check reads it back by ID.
        Assert.Contains("self.window.close()", await browser.Post("btSave"));
        Assert.Equal(major, Run("SELECT ClassificationId FROM UserItemClassification WHERE ID = @p0", id));
        // Removes every row the test inserted, keyed by the same ids.
        Run("DELETE FROM UserItemClassification WHERE UserId = @p0; DELETE FROM OrganizationTree WHERE UserId = @p0; DELETE FROM UserMaster WHERE Id = @p0;" +
            "DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM SubGroupMaster WHERE Id IN (@p2, @p3)", user, item, area, major);
    }

    [Fact]
    public async Task AddBranchAddsTheBranch()
    {
        string name = "265 Branch " + NewId().Substring(8);
        using var browser = await Browser.AdminOnScreen("10.000", "4432.000", "frmAddNewBranch.aspx?Group=BRANCH&ID=");
        // An empty alias is refused: the popup stays open and no SubGroupMaster row is written, as
        // the next line checks.
        var page = await browser.Post("btnAdd", ("txtName", name), ("txtAlias", ""), ("txtErpCode", "E265"));
        Assert.DoesNotContain("window.close()", page);  // the alias is wanted
        Assert.Null(Run("SELECT Id FROM SubGroupMaster WHERE Name = @p0", name));

        page = await browser.Post("btnAdd", ("txtName", name), ("txtAlias", name + " Alias"), ("txtErpCode", "E265"));
        Assert.Contains("window.close()", page);
        // GroupId is expected to be BRANCH, the Group value in the query string.
        Assert.Equal("BRANCH|" + name + " Alias|E265", Run("SELECT GroupId + '|' + Alias + '|' + ERPCode FROM SubGroupMaster WHERE Name = @p0", name));
        Run("DELETE FROM SubGroupMaster WHERE Name = @p0", name);
    }

    // A branch id that no row holds (the branch deleted meanwhile) opens the form empty.
    [Fact]
    public async Task AddBranchOpensEmptyForABranchIdWithNoRow()
    {
        using var browser = await Browser.AdminOnScreen("10.000", "4432.000", "frmAddNewBranch.aspx?Group=BRANCH&ID=");
        // A fresh random id matches no row, yet the form must still render its name field.
        Assert.Contains("name=\"txtName\"", await browser.Open("frmAddNewBranch.aspx?Group=BRANCH&ID=" + NewId()));
    }

    // 268's Scheme Details (Transactions 4450) opens AddSchemeAdditionalRebate.aspx from its Contribution Item button once
    // Additional Rebate is ticked and the scheme's items are chosen; the items ticked there are saved with the scheme as its
    // CONTRIBUTIONITEM. The brand tree is narrowed to the test's own items by choosing a group scheme of them as the parent
    // (the whole tree fails on other tests' items without a brand).
    [Fact]
    public async Task ContributionItemTickedInThePopupIsSavedWithTheScheme()
    {
        string area = NewId(), distributor = NewId(), brand = NewId(), item1 = NewId(), item2 = NewId(), tag = area.Substring(8);
        // The parent scheme id is a plain int, not padded like the other ids.
        int parent = Random.Shared.Next(1000000, int.MaxValue);
        // The parent's ITEM value is a quoted, comma-separated list such as
        // '000000001234567','000000007654321', which makes it a group scheme of exactly the two
        // test items.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p3, @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p1, @p4, @p0);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p5, @p7, @p2, @p8), (@p6, @p9, @p2, @p8);" +
            "INSERT INTO SchemeMaster (Id, Name, GroupScheme, GroupApplicable) VALUES (@p10, @p11, 1, 0);" +
            "INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p10, 'ITEM', @p12)",
            area, distributor, brand, "P265 Area " + tag, "P265 Distributor " + tag, item1, item2, "P265 Item A " + tag, "P265 Brand " + tag,
            "P265 Item B " + tag, parent, "P265 Parent " + tag, "'" + item1 + "','" + item2 + "'");
        try
        {
            using var browser = await Browser.AdminOnMenu();
            await browser.Post("MenuBtn-45.000");
            Assert.Contains("go('SchemeDetails.aspx?id=')", await browser.Post("Btn-4450.000"));
            await browser.Open("SchemeDetails.aspx?id=");
            var choices = new[] { ("ddlScheme", parent.ToString()), ("rblSchemeType", "2"), ("rblSchemeApplicable", "1"), ("rblSchemeBeneficiary", "1"), ("rblSchemeOnVoucherTPDate", "1") };
            // Choosing the parent scheme through its postback narrows the brand tree to the
            // parent's two items.
            var page = await browser.Post("__EVENTARGUMENT", new[] { ("__EVENTTARGET", "ddlScheme") }.Concat(choices).ToArray());
            // Box returns the first capture group, or fails and reports the pattern; it reads page
            // when called, so it always searches the most recent response.
            string Box(string pattern) { var m = Regex.Match(page, pattern); Assert.True(m.Success, pattern); return m.Groups[1].Value; }
            // Finds the generated name of the tree checkbox whose link text is the label.
            string Tick(string label) => Box("name=\"(tvBrand_cs_[\\d_]+)\" type=\"checkbox\"[^>]*><a[^>]*>" + label + "</a>");
            // The scheme's items ticked (a browser posts ticked boxes as "on"), its area added, then Additional Rebate ticked.
            choices = choices.Concat(new[] { (Tick("P265 Item A " + tag), "on"), (Tick("P265 Item B " + tag), "on") }).ToArray();
            page = await browser.Post("btnAddArea", new[] { ("txtAreaName", "P265 Area " + tag), ("txtAreaID", area), ("lblFromDt", "01-Mar-2026"), ("lblToDt", "31-Mar-2026") }.Concat(choices).ToArray());
            // Additional Rebate is added to every later post, after the area post, matching the
            // order the scheme screen is used in.
            choices = choices.Append(("chkAdditionalRebate", "on")).ToArray();
            page = await browser.Post("__EVENTARGUMENT", new[] { ("__EVENTTARGET", "chkAdditionalRebate") }.Concat(choices).ToArray());
            page = await browser.Post("btnAddContributition", choices);
            Assert.Contains("window.open('AddSchemeAdditionalRebate.aspx'", page);
            // The scheme page's URL and HTML are saved before the popup replaces page, so they can
            // be restored afterwards.
            var (schemeUrl, schemeHtml) = (browser.Url, page);
            page = await browser.Open("AddSchemeAdditionalRebate.aspx");  // the popup lists the scheme's items; one is ticked
            // Tick now searches the popup's HTML, and only item B is ticked there.
            Assert.Contains("self.window.close()", await browser.Post("btnSubmit", (Tick("P265 Item B " + tag), "on")));
            // Restores the scheme form, so the next post and the distributor lookup use the scheme
            // page instead of the popup.
            browser.Back(schemeUrl, page = schemeHtml);
            page = await browser.Post("btnAdd", new[] { ("txtName", "P265 Scheme " + tag), (Box("name=\"(chkDistributor\\$\\d+)\"[^>]*value=\"" + distributor + "\""), distributor) }.Concat(choices).ToArray());
            Assert.Contains("<span id=\"lblMode\">P265 Scheme " + tag + "</span>", page);
            // Only item B, quoted, is expected as the saved scheme's CONTRIBUTIONITEM, and
            // AdditionalRebate must be 1.
            Assert.Equal("'" + item2 + "'", Run("SELECT ControlValue FROM SchemeDetails WHERE ControlId = 'CONTRIBUTIONITEM' AND SchemeId IN (SELECT Id FROM SchemeMaster WHERE Name = @p0 AND AdditionalRebate = 1)", "P265 Scheme " + tag));
        }
        finally
        {
            // Deletes both the seeded parent scheme and the scheme the test saved, details first
            // and then masters.
            Run("DELETE FROM AreaParentList WHERE AreaId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p1; DELETE FROM PItem WHERE ItemId IN (@p2, @p3);" +
                "DELETE FROM SchemeDetails WHERE SchemeId IN (SELECT Id FROM SchemeMaster WHERE Name IN (@p4, @p5)); DELETE FROM SchemeMaster WHERE Name IN (@p4, @p5)",
                area, distributor, item1, item2, "P265 Parent " + tag, "P265 Scheme " + tag);
        }
    }
}
