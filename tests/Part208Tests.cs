using System;
using System.Threading.Tasks;
using Xunit;

// Part 208: Salesman Division (Linking 4112): the customers' divisions linked to salesmen under the user, or the
// customers in the user's areas not linked yet (prSalesmanDivision); each linked row opens 074's AddCustDivSalesman
// on it. No built page makes customers, items or salesmen, so the test writes them and one link.
public class Part208Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task SearchListsTheSalesmansLinksAndTheUnlinkedCustomers()
    {
        string area = NewId(), linked = NewId(), unlinked = NewId(), item = NewId(), salesman = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P208 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PCustomer (CustomerId, Party, AreaId, IsActive) VALUES (@p0, @p1, @p4, 1), (@p2, @p3, @p4, 1)", linked, "P208 Linked " + linked, unlinked, "P208 Unlinked " + unlinked, area);
        Run("INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@p0, @p0, @p1)", item, "P208 Div " + item);
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)", salesman, "P208 Salesman " + salesman, Admin);
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, Salesman) VALUES (@p0, @p1, @p2, 'x')", linked, item, salesman);
        using var browser = await Browser.AdminOnScreen("20.000", "4112.000", "SalesmanDivision.aspx");
        Assert.Contains($"value=\"{item}\">P208 Div {item}</option>", browser.Html);
        Assert.Contains($"value=\"{salesman}\">P208 Salesman {salesman}</option>", browser.Html);
        var page = await browser.Post("btSearch", ("cmbOption", "Linked"), ("cmbSalesman", salesman));
        Assert.Contains($"AddCustDivSalesman.aspx?CustomerId={linked}&amp;DivisionId={item}&amp;SalesmanId={salesman}", page);
        Assert.Contains($"<td>P208 Linked {linked}</td><td>P208 Div {item}</td><td>P208 Salesman {salesman}</td>", page);
        Assert.DoesNotContain("P208 Unlinked " + unlinked, page);
        // The row's Edit link opens the link in 074's popup, the linked customer and salesman shown, Delete offered.
        var popup = await browser.Open($"AddCustDivSalesman.aspx?CustomerId={linked}&DivisionId={item}&SalesmanId={salesman}");
        Assert.Contains($"P208 Linked {linked}  Salesman ::  P208 Salesman {salesman}</span>", popup);
        Assert.Contains("name=\"btDelete\"", popup);
        browser.Back(new Uri(Browser.Site, "SalesmanDivision.aspx"), page);
        page = await browser.Post("btSearch", ("cmbOption", "Unlinked"), ("cmbSalesman", "Select Salesman"));
        Assert.Contains($"<td>P208 Unlinked {unlinked}</td>", page);
        Assert.DoesNotContain("P208 Linked " + linked, page);
    }
}
