using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 206: Customer Master (pridaTia.CustomerMaster, Masters 4110): the customers in the user's areas found by their
// branch, classes, group, licence, firm, name or id (prFetchCustomerMaster), exported as text. No built page makes
// customers, so the test writes them (PCustomer, and the customer's user with its pin and telephone).
public class Part206Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task GoFindsTheBranchsCustomersAndTextExportsThem()
    {
        string area = NewId(), branch = NewId(), cust = NewId(), other = NewId(), user = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P206 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO UserMaster (Id, Name, Pin, Telephone, Type, IsActive) VALUES (@p0, 'P206 Outlet', '400206', '022-206', 3, 1)", user);
        Run("INSERT INTO PCustomer (CustomerId, Party, UserId, ContactPerson, ERPCode, AreaId, BranchId, Branch, IsActive) VALUES (@p0, @p1, @p2, 'Mr 206', 'E206', @p3, @p4, @p5, 1)",
            cust, "P206 Outlet " + cust, user, area, branch, "P206 Branch " + branch);
        Run("INSERT INTO PCustomer (CustomerId, Party, AreaId, BranchId, Branch, IsActive) VALUES (@p0, @p1, @p2, 'other', 'P206 Other', 1)", other, "P206 Other " + other, area);
        using var browser = await Browser.AdminOnScreen("10.000", "4110.000", "CustomerMaster.aspx");
        Assert.Contains($"value=\"{branch}\">P206 Branch {branch}</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlBranch", branch));
        Assert.Contains("P206 Outlet " + cust, page);
        Assert.Contains("<td>Mr 206</td><td>400206</td><td>022-206</td><td>E206</td>", page);
        Assert.DoesNotContain("P206 Other " + other, page);
        Assert.DoesNotMatch("name=\"Text\"[^>]*disabled=\"disabled\"", page);  // the admin's 'Customer - ExportToText' right
        var text = Encoding.UTF8.GetString(await browser.PostForFile("Text", ("ddlBranch", branch)));
        Assert.Contains("Customer Master", text);
        Assert.Contains("P206 Outlet " + cust, text);
    }
}
