using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 211: Customer Details (CustomerDetails.aspx, pridaTia.CustomerDetails), the customer add/edit popup of 206's and
// 213's CustomerMaster, on the menu (Masters 4130) in its add mode (?ID=). The test makes the branch and class it picks.
public class Part211Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> FromTheMenu() => Browser.AdminOnScreen("10.000", "4130.000", "CustomerDetails.aspx?ID=");

    [Fact]
    public async Task NewCustomerIsWrittenToItsUserMasterAndPCustomerRows()
    {
        string branch = NewId(), cls = NewId(), area = NewId(), tag = branch.TrimStart('0');
        // One of each list that the form asks for (its validators name them all); the group list offers the groups that no
        // customer has yet, also on a fresh site, where no customer has a group.
        var groups = new[] { "BRANCH", "CUSTOMERCLASS", "CUSTOMERCLASS2", "CUSTOMERGROUP", "LICENCETYPE", "OCTROIZONE", "CUSTOMERSEGMENT", "CUSTOMERSUBSEGMENT" };
        var ids = new string[groups.Length];
        for (int i = 0; i < groups.Length; i++)
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, @p1, @p2, @p2)", ids[i] = i == 0 ? branch : i == 1 ? cls : NewId(), groups[i], $"{groups[i]}211 {tag}");
        // The area, one of the admin's, as the area tree puts it in the form.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1); INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0)", area, "Area211 " + tag);
        using var browser = await FromTheMenu();
        Assert.Contains("Add: New", browser.Html);
        Assert.Contains($"<option value=\"{branch}\">BRANCH211 {tag}</option>", browser.Html);
        // The admin's rights (RoleAccess.XML) enable its Add buttons: Group Firm's opens 127's AddGroupFirmMaster.
        var addFirm = Regex.Match(browser.Html, "<input[^>]*id=\"btnAddGroupFirm\"[^>]*>").Value;
        Assert.Contains("AddGroupFirmMaster.aspx?Id=", addFirm);
        Assert.DoesNotContain("disabled", addFirm);
        var form = new (string, string)[] { ("txtName", "Cust211 " + tag), ("txtAddress", "1 Mill Road"), ("txtPin", "400001"), ("txtPhone", "2233"),
            ("txtContactPerson", "Owner211"), ("txtERPCode", "ERP211" + tag), ("txtVisitFrequency", "4"), ("ddlBranch", ids[0]), ("ddlCustClass", ids[1]),
            ("ddlCustClass2", ids[2]), ("ddlCustGrp", ids[3]), ("ddlLicType", ids[4]), ("txtLicNo", "L211"), ("ddlOctroiZone", ids[5]), ("ddlSegment", ids[6]), ("ddlSubSegment", ids[7]),
            ("txtAreaID", area), ("txtAreaName", "Area211 " + tag), ("chkActive", "on") };
        Assert.Contains("Saved Successfully, Fill Alert Details", await browser.Post("btnUpdate", form));

        var user = Convert.ToString(Run("SELECT Id FROM UserMaster WHERE ERPCode = @p0", "ERP211" + tag));
        Assert.Equal($"Cust211 {tag}|4|{branch}|{area}|400001|1", Run("SELECT Name + '|' + CAST(Type AS varchar) + '|' + BranchId + '|' + AreaId + '|' + Pin + '|' + CAST(CAST(IsActive AS int) AS varchar) FROM UserMaster WHERE Id = @p0", user));
        var customer = Convert.ToString(Run("SELECT Id FROM CustomerMaster WHERE UserId = @p0", user));
        Assert.Equal("Owner211|4", Run("SELECT ContactPerson + '|' + CAST(CAST(VisitFrequency AS int) AS varchar) FROM CustomerMaster WHERE Id = @p0", customer));
        Assert.Equal(cls, Run("SELECT SubGroupId FROM CustomerDetails WHERE CustomerId = @p0 AND GroupId = 'CUSTOMERCLASS'", customer));
        // PCustomer, the customer's posted row: its party, area, branch and class by name.
        Assert.Equal($"Cust211 {tag}|Area211 {tag}|BRANCH211 {tag}|CUSTOMERCLASS211 {tag}|ERP211{tag}",
            Run("SELECT Party + '|' + Area + '|' + Branch + '|' + CustomerClass + '|' + ERPCode FROM PCustomer WHERE CustomerId = @p0", customer));
    }

    [Fact]
    public async Task ErpCodeOfAnotherCustomerIsRefused()
    {
        string other = NewId(), erp = "ERP211" + other.TrimStart('0');
        Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode) VALUES (@p0, 'Other211', 4, @p1)", other, erp);
        using var browser = await FromTheMenu();
        Assert.Contains("ERPCode Already Exist", await browser.Post("btnUpdate",
            ("txtName", "Twice211 " + erp), ("txtAddress", "2 Mill Road"), ("txtPin", "400002"), ("txtContactPerson", "Owner211"), ("txtERPCode", erp)));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE ERPCode = @p0", erp)));
    }
}
