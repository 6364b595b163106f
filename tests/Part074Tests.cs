using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 074: AddCustDivSalesman (pridaTia.AddCustDivSalesman), the popup of 208's SalesmanDivision, also reached
// from the menu (Linking, 1740). No built page makes customers, items or salesmen, so the test writes its own.
public class Part074Tests
{
    const string Admin = "000000000000001";

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    // A customer in an area of the admin's, a division (an item of it), and two salesmen under the admin (A sorts first).
    static (string Customer, string Division, string SalesmanA, string SalesmanB) MakeData()
    {
        string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        string area = NewId(), customer = NewId(), item = NewId(), a = NewId(), b = NewId();
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P074 Area', @p0)", area);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO PCustomer (CustomerId, Party, Area, AreaId, IsActive, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'P074 Area', @p2, 1, 'L', '1')", customer, "P074 Outlet " + customer, area);
        Sql("INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@p0, @p0, @p1)", item, "P074 Div " + item);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1), (@p2, @p3, 2, 1)", a, "P074 A " + a, b, "P074 B " + b);
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2), (@p1, @p2)", a, b, Admin);
        return (customer, item, a, b);
    }

    static async Task<Browser> OpenPage()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-20.000");
        var url = Regex.Match(await browser.Post("Btn-1740.000"), @"go\('([^']*)'\)").Groups[1].Value;
        Assert.StartsWith("AddCustDivSalesman.aspx?", url);
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task UpdateLinksTheCustomersDivisionToTheSalesman()
    {
        var (customer, division, _, _) = MakeData();
        using var browser = await OpenPage();
        Assert.Contains($"value=\"{division}\">P074 Div {division}</option>", browser.Html);
        // The first real salesman of the list (after the "Select" entry); the customer as the autocomplete's choice fills the hidden field.
        var first = Regex.Match(browser.Html, "name=\"cmbSalesman\".*?<option[^>]*value=\"(\\d+)\">([^<]*)<", RegexOptions.Singleline).Groups;
        var b = first[1].Value;
        await browser.Post("btAdd", ("txt_customer", "P074 Outlet " + customer), ("hdfCustomerid", customer), ("lbDivision", division), ("cmbSalesman", b));
        Assert.Contains("Insert Succesfull", browser.Html);
        Assert.Equal(System.Net.WebUtility.HtmlDecode(first[2].Value), Scalar("SELECT Salesman FROM CustomerDivisionSalesman WHERE CustomerId = @p0 AND DivisionId = @p1 AND UserId = @p2", customer, division, b));
        var parents = (string)Scalar("SELECT ParentIdList FROM CustomerDivisionSalesman WHERE CustomerId = @p0", customer);
        Assert.Contains(b + ",", parents);
        Assert.Contains(Admin + ",", parents);
    }

    // Opened for a customer not yet linked (SalesmanDivision's Edit of an unlinked customer), Add links the customer of the address.
    [Fact]
    public async Task AddLinksTheCustomerTheScreenWasOpenedFor()
    {
        var (customer, division, a, _) = MakeData();
        using var browser = await OpenPage();
        await browser.Open($"AddCustDivSalesman.aspx?CustomerId={customer}&DivisionId=&SalesmanId=");
        await browser.Post("btAdd", ("lbDivision", division), ("cmbSalesman", a));
        Assert.Contains("Insert Succesfull", browser.Html);
        Assert.Equal(a, Scalar("SELECT UserId FROM CustomerDivisionSalesman WHERE CustomerId = @p0 AND DivisionId = @p1", customer, division));
    }

    [Fact]
    public async Task UpdateWithTheSalesmanLeftAtTheFirstEntryAsksForOne()
    {
        var (customer, division, _, _) = MakeData();
        using var browser = await OpenPage();
        await browser.Post("btAdd", ("txt_customer", "P074 Outlet " + customer), ("hdfCustomerid", customer), ("lbDivision", division));
        Assert.Contains("Select Division and Salesman", browser.Html);
        Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM CustomerDivisionSalesman WHERE CustomerId = @p0", customer)));
    }
}
