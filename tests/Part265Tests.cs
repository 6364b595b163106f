using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Part 265: Purchase Order Approval (Transactions 4430: the purchase-order portal's orders, stubs/poportal, with the
// approve link on those awaiting this user), Add User Item Classification (Masters 4431: a classification value
// allotted to a user), Add Branch (Masters 4432: a branch added to SubGroupMaster). Its TsmSurveyEdit is tested
// with 170's TSM Survey Entry (Part170SurveyTests).
public class Part265Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task PurchaseOrderApprovalListsThePortalsOrdersAndLinksThoseAwaitingTheUser()
    {
        string tag = "PO265-" + NewId().Substring(8), dist = NewId(), data = Environment.GetEnvironmentVariable("POPORTAL_DATA");
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "distributors")).FullName, dist + ".json"), $"{{\"Code\":\"C265\",\"Name\":\"{tag} Dist\"}}");
        var orders = Directory.CreateDirectory(Path.Combine(data, "orders")).FullName;
        var files = new[] { ("A", 1, Admin, ""), ("B", 1, "000000000000002", "Approver 265"), ("C", 2, "", "") };
        var paths = new string[files.Length];
        for (int i = 0; i < files.Length; i++)
        {
            var (no, approved, next, name) = files[i];
            paths[i] = Path.Combine(orders, Random.Shared.Next(100000, 100000000) + ".json");
            File.WriteAllText(paths[i], $"{{\"Id\":1,\"DistributorId\":\"{dist}\",\"OrderDate\":\"15/Mar/2024\",\"OrderNumber\":\"{tag}{no}\",\"IsApproved\":{approved},\"NextApprovarId\":\"{next}\",\"NextApprovarName\":\"{name}\"," +
                "\"PurchaseOrderDetails\":[{\"Id\":1,\"ItemId\":\"1\",\"OrderQuantity\":\"5\",\"OrderValue\":\"62.00\"},{\"Id\":2,\"ItemId\":\"2\",\"OrderQuantity\":\"2\",\"OrderValue\":\"6.00\"}]}");
        }
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4430.000", "PurchaseOrderApprovalListing.aspx");
            var page = await browser.Post("btnGo", ("txtOrderNumber", tag), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("ddlOrderStatus", "1"));
            Assert.Matches($"<td>{tag}A</td><td>15-Mar-2024</td><td>{tag} Dist</td><td>68.00</td>", page);
            Assert.Contains($"PurchaseOrderApproval.aspx?Command=Edit&amp;OrderNo={tag}A\"", page);  // awaiting this user
            Assert.Contains("Pending(Approver 265)", page);  // awaiting another
            Assert.DoesNotContain($"OrderNo={tag}B\"", page);
            Assert.DoesNotContain(tag + "C", page);  // approved
            page = await browser.Post("btnGo", ("txtOrderNumber", tag + "X"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("ddlOrderStatus", "0"));
            Assert.Contains("Data not found", page);
        }
        finally
        {
            foreach (var path in paths) File.Delete(path);
        }
    }

    [Fact]
    public async Task UserItemClassificationAllotsTheValueToTheUser()
    {
        string user = NewId(), area = NewId(), major = NewId(), item = NewId(), name = "265 Salesman " + user.Substring(8);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1)", area, name + " Area");
        Run("INSERT INTO UserMaster (Id, Name, Type, EmailId, AreaId) VALUES (@p0, @p1, 1, 'x@y.z', @p2)", user, name, area);
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", user, Admin);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'MAJOR', @p1)", major, "265 Major " + major);
        Run("INSERT INTO PItem (ItemId, Item, MajorId, Major) VALUES (@p0, '265 Item', @p1, @p2)", item, major, "265 Major " + major);

        using var browser = await Browser.AdminOnScreen("10.000", "4431.000", "UserItemClassification.aspx?ID=");
        Assert.Contains($"<option value=\"{user}\">{name}</option>", browser.Html);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlClassification"), ("ddlClassification", "MAJOR"), ("ddlUsers", user));
        Assert.Contains($"<option value=\"{major}\">265 Major {major}</option>", page);
        Assert.Contains("Please select Major", await browser.Post("btSave", ("ddlUsers", user), ("ddlClassification", "MAJOR")));

        page = await browser.Post("btSave", ("ddlUsers", user), ("ddlClassification", "MAJOR"), ("ddlClassificationValue", major));
        Assert.Contains("self.window.close()", page);
        Assert.Equal("1|MAJOR", Run("SELECT CAST(Type AS varchar) + '|' + GroupId FROM UserItemClassification WHERE UserId = @p0 AND ClassificationId = @p1", user, major));
        Run("DELETE FROM UserItemClassification WHERE UserId = @p0; DELETE FROM OrganizationTree WHERE UserId = @p0; DELETE FROM UserMaster WHERE Id = @p0;" +
            "DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM SubGroupMaster WHERE Id IN (@p2, @p3)", user, item, area, major);
    }

    [Fact]
    public async Task AddBranchAddsTheBranch()
    {
        string name = "265 Branch " + NewId().Substring(8);
        using var browser = await Browser.AdminOnScreen("10.000", "4432.000", "frmAddNewBranch.aspx?Group=BRANCH&ID=");
        var page = await browser.Post("btnAdd", ("txtName", name), ("txtAlias", ""), ("txtErpCode", "E265"));
        Assert.DoesNotContain("window.close()", page);  // the alias is wanted
        Assert.Null(Run("SELECT Id FROM SubGroupMaster WHERE Name = @p0", name));

        page = await browser.Post("btnAdd", ("txtName", name), ("txtAlias", name + " Alias"), ("txtErpCode", "E265"));
        Assert.Contains("window.close()", page);
        Assert.Equal("BRANCH|" + name + " Alias|E265", Run("SELECT GroupId + '|' + Alias + '|' + ERPCode FROM SubGroupMaster WHERE Name = @p0", name));
        Run("DELETE FROM SubGroupMaster WHERE Name = @p0", name);
    }
}
