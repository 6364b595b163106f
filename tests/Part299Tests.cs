/*
 * Seeds an area mapped to the admin, an active customer in it, an item that is also its own
 * division, and a type-2 salesman under the admin, then links all three in
 * CustomerDivisionSalesman. The test then posts the same customer fields twice, once to search and
 * once to refresh, and expects the same grid row both times.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 299: Salesman Division (Linking 4112, pridaTia.SalesmanDivision): the linked customer searched for stays the one
// shown when the grid is refreshed (btnSelectedRecord, which 074's AddCustDivSalesman clicks after a change).
public class Part299Tests
{
    /// <summary>
    /// Id of the admin the screen runs as. The seeded area is mapped to it and the salesman is
    /// placed under it in the organization tree.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number of seven to ten digits, zero-padded to fifteen characters; 1234567 becomes
    /// 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task RefreshKeepsTheLinkedCustomerSearchedFor()
    {
        string area = NewId(), cust = NewId(), item = NewId(), salesman = NewId();
        // The area is its own parent.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P299 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PCustomer (CustomerId, Party, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", cust, "P299 Linked " + cust, area);
        Run("INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@p0, @p0, @p1)", item, "P299 Div " + item);
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)", salesman, "P299 Salesman " + salesman, Admin);
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, Salesman) VALUES (@p0, @p1, @p2, 'x')", cust, item, salesman);
        using var browser = await Browser.AdminOnScreen("20.000", "4112.000", "SalesmanDivision.aspx");
        // Both posts send these same three fields: the option, the customer name shown in the box,
        // and the hidden customer id.
        var customer = new[] { ("cmbOption", "Linked"), ("txt_customer", "P299 Linked " + cust), ("hdfCustomerid", cust) };
        // The cells appear in grid order: customer, division, salesman.
        string row = $"<td>P299 Linked {cust}</td><td>P299 Div {item}</td><td>P299 Salesman {salesman}</td>";
        Assert.Contains(row, await browser.Post("btSearch", customer));
        // The refresh post must build the same row again from the posted customer fields.
        Assert.Contains(row, await browser.Post("btnSelectedRecord", customer));
    }
}
