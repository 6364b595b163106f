/*
 * Seeds a salesman, a customer, an item and one booked order with one line, opens the Selraren
 * Order Booked screen from the menu, and checks the item-wise total and the exported file. A
 * second test posts the report with nothing chosen and expects a refusal. FromTheMenu is shared by
 * both tests and calls AreaLevels.Restore before opening the screen.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 253: Selraren Order Booked (pridaTia.SelrarenOrderBooked, Reports 1872): the orders that salesmen booked, by the
// collection type chosen. No built page makes salesmen's orders, so the tests write theirs to the database stand-in.
public class Part253Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> FromTheMenu()
    {
        AreaLevels.Restore();
        return await Browser.AdminOnScreen("35.000", "1872.000", "SelrarenOrderBooked.aspx");
    }

    [Fact]
    public async Task SelrarenOrderBookedTotalsTheCustomersItems()
    {
        // tag is the last seven characters of a 15-character id.
        string salesman = NewId(), customer = NewId(), item = NewId(), tag = NewId().Substring(8);
        int order = Random.Shared.Next(100000000, int.MaxValue);
        // EntityId receives the customer id as a number, so int.Parse drops its leading zeros:
        // 000000001234567 becomes 1234567.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1);" +
            "INSERT INTO PCustomer (CustomerId, Party) VALUES (@p2, @p3);" +
            "INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p4, @p5, 12);" +
            "INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p6, @p7, '2026-01-05 10:00', @p0);" +
            "INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, Rate) VALUES (@p6, @p4, 2, 3, 10)",
            salesman, "253 Salesman " + tag, customer, "253 Party " + tag, item, "253 Item " + tag, order, int.Parse(customer));
        using var browser = await FromTheMenu();
        Assert.Contains("<option value=\"3\">Item Wise</option>", browser.Html);
        // The customer is posted both by name in txtCustomerCode and by id in hdfCustomerid.
        var page = await browser.Post("Button1", ("ddlCollectionType", "3"), ("txtFrmDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"),
            ("txtCustomerCode", "253 Party " + tag), ("hdfCustomerid", customer));
        // 2 cases of 12 and 3 units: 27 units at 10.
        Assert.Matches($"<td>253 Item {tag}</td><td>27</td><td>270(\\.00)?</td>", page);

        // The Export answer opens its file through window.open; the regex takes the address that
        // contains _SelrarenOrderBooked_, and that file is then downloaded and read as UTF-8.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_SelrarenOrderBooked_[^']*)'").Groups[1].Value;
        Assert.Contains("253 Item " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task SelrarenOrderBookedWithoutACollectionTypeIsRefused()
    {
        using var browser = await FromTheMenu();
        // Button1 is posted with no fields at all.
        var page = await browser.Post("Button1");
        Assert.Contains("Please Select Collection Type For Report", page);
    }
}
