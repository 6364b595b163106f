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

    // A row's name opens 211's CustomerDetails in its edit mode, through the address its link gives (the id followed by
    // a space, ' &UID='); the changed name is saved to the customer's user and its posted row. The customer is made
    // through the screen's Add New (CustomerDetails), with one of each list that its form asks for.
    [Fact]
    public async Task ARowsLinkOpensTheCustomerToEditAndSavesIt()
    {
        string area = NewId(), tag = area.TrimStart('0');
        var groups = new[] { "BRANCH", "CUSTOMERCLASS", "CUSTOMERCLASS2", "CUSTOMERGROUP", "LICENCETYPE", "OCTROIZONE", "CUSTOMERSEGMENT", "CUSTOMERSUBSEGMENT" };
        var ids = new string[groups.Length];
        for (int i = 0; i < groups.Length; i++)
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, @p1, @p2, @p2)", ids[i] = NewId(), groups[i], $"{groups[i]}206 {tag}");
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1); INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p2, @p0)", area, "Area206 " + tag, Admin);
        using var browser = await Browser.AdminOnScreen("10.000", "4110.000", "CustomerMaster.aspx");
        var (master, masterHtml) = (browser.Url, browser.Html);
        Assert.Contains("window.open('CustomerDetails.aspx?ID='", System.Net.WebUtility.HtmlDecode(masterHtml));  // its Add New
        await browser.Open("CustomerDetails.aspx?ID=");
        Assert.Contains("Saved Successfully", await browser.Post("btnUpdate", ("txtName", "Cust206 " + tag), ("txtAddress", "6 Mill Road"), ("txtPin", "400206"), ("txtVisitFrequency", "4"), ("txtLicNo", "L206"),
            ("txtContactPerson", "Owner206"), ("txtERPCode", "ERP206" + tag), ("ddlBranch", ids[0]), ("ddlCustClass", ids[1]), ("ddlCustClass2", ids[2]), ("ddlCustGrp", ids[3]),
            ("ddlLicType", ids[4]), ("ddlOctroiZone", ids[5]), ("ddlSegment", ids[6]), ("ddlSubSegment", ids[7]), ("txtAreaID", area), ("txtAreaName", "Area206 " + tag), ("chkActive", "on")));
        var user = Convert.ToString(Run("SELECT Id FROM UserMaster WHERE ERPCode = @p0", "ERP206" + tag));
        var cust = Convert.ToString(Run("SELECT Id FROM CustomerMaster WHERE UserId = @p0", user));

        browser.Back(master, masterHtml);
        var page = System.Net.WebUtility.HtmlDecode(await browser.Post("btnGo", ("ddlBranch", ids[0])));
        var link = System.Text.RegularExpressions.Regex.Match(page, "window.open\\('(CustomerDetails.aspx\\?ID=" + cust + "[^']*)'").Groups[1].Value;
        Assert.Equal($"CustomerDetails.aspx?ID={cust} &UID={user}", link);
        Assert.Contains("value=\"Cust206 " + tag + "\"", await browser.Open(link));
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "Renamed206 " + tag)));
        Assert.Equal("Renamed206 " + tag, Run("SELECT Name FROM UserMaster WHERE Id = @p0", user));
        Assert.Equal("Renamed206 " + tag, Run("SELECT Party FROM PCustomer WHERE CustomerId = @p0", cust));
    }
}
