using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 226: Distributor Details (DistributorDetails.aspx, pridaTia.DistributorDetails), the distributor add/edit popup
// of 095's Distributor Master, on the menu (Masters 4180) in its add mode (?id=). The test makes the lists it offers.
public class Part226Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> FromTheMenu() => Browser.AdminOnScreen("10.000", "4180.000", "DistributorDetails.aspx?id=");

    [Fact]
    public async Task OpensInItsAddModeWithItsListsAndTheAdminsButtons()
    {
        string branch = NewId(), group = NewId(), type = NewId(), tag = branch.TrimStart('0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p3, @p3), (@p1, 'DISTRIBUTORGROUP', @p4, @p4), (@p2, 'DISTRIBUTORTYPE', @p5, @p5)",
            branch, group, type, "Branch226 " + tag, "Group226 " + tag, "Type226 " + tag);
        using var browser = await FromTheMenu();
        Assert.Contains("Add: New", browser.Html);
        Assert.Contains($"<option value=\"{branch}\">Branch226 {tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{group}\">Group226 {tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{type}\">Type226 {tag}</option>", browser.Html);
        // The admin's rights (RoleAccess.XML: 'Distributors - Add', 'Distributors - AddBranch') enable Add and the branch's Add.
        Assert.Matches("<input[^>]*value=\"Add\"[^>]*id=\"btnUpdate\"", browser.Html);
        Assert.DoesNotContain("disabled", Regex.Match(browser.Html, "<input[^>]*id=\"btnUpdate\"[^>]*>").Value);
        Assert.DoesNotContain("disabled", Regex.Match(browser.Html, "<input[^>]*id=\"btnAddBranch\"[^>]*>").Value);
    }

    [Fact]
    public async Task ErpCodeOfAnotherDistributorIsRefused()
    {
        string other = NewId(), erp = "E226" + other.TrimStart('0');
        Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode) VALUES (@p0, 'Other226', 3, @p1)", other, erp);
        using var browser = await FromTheMenu();
        Assert.Contains("ERPCode Already Exist", await browser.Post("btnUpdate", ("txtName", "Twice226 " + erp), ("txtAddress", "2 Dock Road"), ("txtPin", "400002"),
            ("txtLogin", "t" + erp), ("txtPassword", "Pass226"), ("txtContactPerson", "Owner226"), ("txtAlias", "A" + erp), ("txtERPCode", erp), ("rbtlUPC", "In Unit")));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE ERPCode = @p0", erp)));
    }
}
