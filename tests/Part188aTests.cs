/*
 * Covers four admin screens: Client Details, Order Received, Manual Purchase Entry and Main Form.
 * Each test first writes its own rows through Db.Positional, then posts the forms and reads the
 * database back to check what was saved or refused. The client tests find the client in Client
 * Master and follow its postback link into Client Details. The order tests build a distributor in
 * an area under the admin and an item with a 750ml size; one saves a new order, the other edits an
 * existing one. The Manual Purchase tests open the page in add mode over a wide period.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 188, first half: Client Details (the popup of 005's Client Master) and Order Received (the popup of 035's
// Order Master). No page in the build makes clients' areas, distributors or items, so the test writes its own.
public class Part188aTests
{
    /// <summary>
    /// The admin's user id; it is mapped to the new top area, and in the second client edit it is
    /// also posted as the new area id.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Returns Db.Positional's result, which the asserts compare with a single value, so each query
    /// here selects one column.
    /// </summary>
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Unpadded here: client ids parse it as an int, and other callers pad it to 15 characters
    /// themselves.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // Client Master finds the client; its link opens Client Details, which loads the client and saves the new name.
    static async Task<Browser> ClientDetailsOf(string id, string name)
    {
        var browser = await Screen("10.000", "1055.000", "ClientMaster.aspx");
        var page = await browser.Post("btnGo", ("txtName", name));
        // Takes the postback target from the grid anchor whose text begins with the client's name;
        // the page encodes quotes as &#39;, so the regex stops at the first &.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + name).Groups[1].Value;
        // Firing the link must answer with the ClientDetails URL for this id before the page is
        // opened, so the popup is reached as the link reaches it.
        Assert.Contains("ClientDetails.aspx?id=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        await browser.Open("ClientDetails.aspx?id=" + id);
        return browser;
    }

    [Fact]
    public async Task ClientDetailsUpdatesTheClient()
    {
        // The same random number is both the int ClientId and part of the tag, e.g. 1234567 gives
        // "188C1234567".
        string id = NewId(), area = NewId().PadLeft(15, '0'), tag = "188C" + id;
        Sql("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@p0, @p1, @p1, '2026-01-31')", int.Parse(id), tag + " Old");
        Sql("INSERT INTO ClientAreaMapping (ClientId, AreaId) VALUES (@p0, @p1)", int.Parse(id), area);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1)", area, tag + " Area");
        using var browser = await ClientDetailsOf(id, tag + " Old");
        // The area's name from SubGroupMaster appears as an input value, showing that the client's
        // ClientAreaMapping was loaded.
        Assert.Contains("value=\"" + tag + " Area\"", browser.Html);
        await browser.Post("btnUpdate", ("txtClientName", tag + " New"), ("txtClientAlias", tag + " NewAlias"));
        // Looking the row up by the new name and comparing its alias checks that both fields were
        // saved.
        Assert.Equal(tag + " NewAlias", Sql("SELECT ClientAlias FROM ClientMaster WHERE Client = @p0", tag + " New"));
        // Reopened from the list's link, an edit that keeps the name and alias saves its new area
        using var again = await ClientDetailsOf(id, tag + " New");
        // Keeps the name and alias but posts the admin id as the area; the duplicate-name message
        // must not appear for the client's own name.
        Assert.DoesNotContain("already exits", await again.Post("btnUpdate", ("txtAreaID", Admin), ("txtAreaName", "Other")));
        // The mapping now holds the admin id in place of the random area.
        Assert.Equal(Admin, Sql("SELECT AreaId FROM ClientAreaMapping WHERE ClientId = @p0", int.Parse(id)));
    }

    [Fact]
    public async Task ClientDetailsRefusesAnEmptyName()
    {
        string id = NewId(), area = NewId().PadLeft(15, '0'), tag = "188E" + id;
        Sql("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@p0, @p1, @p1, '2026-01-31')", int.Parse(id), tag);
        Sql("INSERT INTO ClientAreaMapping (ClientId, AreaId) VALUES (@p0, @p1)", int.Parse(id), area);
        using var browser = await ClientDetailsOf(id, tag);
        // Posting an empty name must bring back the page's message.
        Assert.Contains("Please enter client name", await browser.Post("btnUpdate", ("txtClientName", ""), ("txtClientAlias", tag + " X")));
        // The stored name is unchanged, so nothing was written.
        Assert.Equal(tag, Sql("SELECT Client FROM ClientMaster WHERE ClientId = @p0", int.Parse(id)));
    }

    // A distributor of admin's area and a 750ml item, for Order Received's lists.
    static (string Dealer, string Item, string Tag) OrderData(string prefix)
    {
        // top is the area mapped to the admin; the new area's AreaParentList row gives its parents
        // as "top,area", placing it under top.
        string top = NewId().PadLeft(15, '0'), area = NewId().PadLeft(15, '0'), dealer = NewId().PadLeft(15, '0'), item = NewId().PadLeft(15, '0'), size = NewId().PadLeft(15, '0');
        // The tag is the prefix plus the last six digits of the dealer id.
        var tag = prefix + dealer.Substring(9);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dealer, tag + " Dealer", area);
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", item, tag + " Rum");
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'ITEMSIZE', '750ml')", size);
        // Sizes the item 750ml through ItemDetails; the item list shows the item as its name and
        // size joined by a hyphen.
        Sql("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'ITEMSIZE', @p1)", item, size);
        return (dealer, item, tag);
    }

    // Order Master's Add New opens Order Received: a distributor of admin's area, an item line added, then saved.
    [Fact]
    public async Task OrderReceivedSavesANewOrderWithItsLines()
    {
        var (dealer, item, tag) = OrderData("188O");
        using var browser = await Screen("45.000", "1353.000", "OrderMaster.aspx");
        // Add New answers with an empty ORDERID, which opens the page for a new order.
        Assert.Contains("OrderReceived.aspx?ORDERID=", await browser.Post("btnAddNew"));
        var page = await browser.Open("OrderReceived.aspx?ORDERID=");
        Assert.Contains("<option value=\"" + dealer + "\">" + tag + " Dealer</option>", page);
        Assert.Contains("<option value=\"" + item + "\">" + tag + " Rum-750ml</option>", page);
        // Adds one line of 12 cases of the item; the line's text must show up on the page.
        page = await browser.Post("btnAdd", ("ddlDistributor", dealer), ("ddlItem", item), ("txtCases", "12"));
        Assert.Contains(tag + " Rum-750ml", page);
        await browser.Post("btnSave", ("ddlDistributor", dealer), ("ddlItem", item), ("txtContact", tag + " Contact"), ("txtRemarks", tag),
            ("txtIndentDate", "03-May-2034"), ("txtDispatchDate", "10-May-2034"));
        // Remarks and contact are unique to this run, so this finds the one saved order.
        var order = (string)Sql("SELECT Id FROM OrderReceivedMaster WHERE DistributorId = @p0 AND Remarks = @p1 AND Contact = @p2", dealer, tag, tag + " Contact");
        Assert.NotNull(order);
        // The saved line's Qty is the 12 posted as txtCases.
        Assert.Equal(12m, Convert.ToDecimal(Sql("SELECT Qty FROM OrderReceivedDetails WHERE OrderId = @p0 AND ItemId = @p1", order, item)));
    }

    // An order's link in Order Master opens it in Order Received with its lines and their quantities; its second line
    // ticked and deleted, the order is saved with the first.
    [Fact]
    public async Task OrderReceivedShowsAnOrdersLinesFromOrderMaster()
    {
        var (dealer, item, tag) = OrderData("188R");
        string order = NewId().PadLeft(15, '0'), second = NewId().PadLeft(15, '0');
        Sql("INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate, DispatchDate, Remarks, Contact) VALUES (@p0, @p1, '2034-05-03', '2034-05-10', @p2, @p3)", order, dealer, tag, tag + " Contact");
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", second, tag + " Vodka");
        // Inserts with no column list, so each tuple follows the table's column order: order,
        // item, quantity, date.
        Sql("INSERT INTO OrderReceivedDetails VALUES (@p0, @p1, 17, '2034-05-08'), (@p0, @p2, 9, '2034-05-09')", order, item, second);
        using var browser = await Screen("45.000", "1353.000", "OrderMaster.aspx");
        var page = await browser.Post("btnSearch", ("ddlDistributor", dealer), ("ddlOption", "0"));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + order).Groups[1].Value;
        Assert.Contains("OrderReceived.aspx?ORDERID=" + order, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("ddlDistributor", dealer)));
        page = await browser.Open("OrderReceived.aspx?ORDERID=" + order);
        Assert.Contains("value=\"" + tag + " Contact\"", page);
        // The quantity may be shown with decimals, so "17", "17.0" and "17.00" all match.
        Assert.Matches("<td>" + tag + " Rum</td><td>17[.0]*</td>", page);
        Assert.Contains("value=\"08 May 2034\"", page);
        // The line checkboxes in page order; index 1 is the second line, the vodka.
        var ticks = Regex.Matches(page, "name=\"([^\"]*ChkOrder)\"");
        page = await browser.Post("btnDelete", (ticks[1].Groups[1].Value, "on"));
        Assert.Contains(tag + " Rum", page);
        Assert.DoesNotContain(tag + " Vodka", page);
        await browser.Post("btnSave");
        // After the save, a single line remains: the count and the largest ItemId joined give "1:"
        // plus the rum's id.
        Assert.Equal("1:" + item, Sql("SELECT CAST(COUNT(*) AS varchar) + ':' + MAX(ItemId) FROM OrderReceivedDetails WHERE OrderId = @p0", order));
    }

    // Manual Purchase Entry from the menu, opened in its add mode with the period that its menu row gives.
    static async Task<(Browser, string, string, string)> ManualPurchase(string tag)
    {
        // The distributor and the supplier are both users, types 3 and 4; SupplierMaster links the
        // supplier's own id to its user.
        string dist = NewId().PadLeft(15, '0'), user = NewId().PadLeft(15, '0'), supplier = NewId().PadLeft(15, '0'), item = NewId().PadLeft(15, '0');
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 3, 1)", dist, tag + " Dist");
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 4, 1)", user, tag + " Supplier");
        Sql("INSERT INTO SupplierMaster (Id, UserId) VALUES (@p0, @p1)", supplier, user);
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", item, tag + " Gin");
        // An empty id opens add mode; the period from 01-Jan-2000 to 31-Dec-2099 comes in the
        // query string.
        var browser = await Screen("45.000", "3960.000", "ManualPurchaseEntry.aspx?id=&FromDate=01-Jan-2000&ToDate=31-Dec-2099");
        var page = browser.Html;
        Assert.Contains("<option value=\"" + dist + "\">" + tag + " Dist</option>", page);
        Assert.Contains("<option value=\"" + item + "\">" + tag + " Gin</option>", page);
        // Only the supplier's text is checked; its option value is posted later as the
        // SupplierMaster id.
        Assert.Contains(">" + tag + " Supplier</option>", page);
        return (browser, dist, supplier, item);
    }

    [Fact]
    public async Task ManualPurchaseEntrySavesThePurchase()
    {
        var tag = "188M" + NewId();
        var (browser, dist, supplier, item) = await ManualPurchase(tag);
        using var _ = browser;
        await browser.Post("btnUpdate", ("ddlDistributor", dist), ("ddlSupplier", supplier), ("ddlItem", item), ("txtVoucherNo", tag),
            ("txtVoucherDate", "05-May-2034"), ("txtPurchaseQty", "40"), ("txtFreeQty", "4"), ("txtBillNo", tag + "B"), ("txtBillDate", "04-May-2034"),
            ("txtPrToStock", "150"), ("txtExpiryDate", "05-May-2036"));
        // The row is found by voucher, distributor, item and 4 free, and must hold the 40
        // purchased.
        Assert.Equal(40m, Convert.ToDecimal(Sql("SELECT PurchaseQuantity FROM ManualPurchaseEntry WHERE VoucherNumber = @p0 AND DistributorId = @p1 AND ItemId = @p2 AND FreeQuantity = 4", tag, dist, item)));
    }

    [Fact]
    public async Task ManualPurchaseEntryRefusesMoreFreeThanPurchased()
    {
        var tag = "188F" + NewId();
        var (browser, dist, supplier, item) = await ManualPurchase(tag);
        using var _ = browser;
        var page = await browser.Post("btnUpdate", ("ddlDistributor", dist), ("ddlSupplier", supplier), ("ddlItem", item), ("txtVoucherNo", tag),
            ("txtVoucherDate", "05-May-2034"), ("txtPurchaseQty", "4"), ("txtFreeQty", "40"), ("txtBillDate", "04-May-2034"), ("txtExpiryDate", "05-May-2036"));
        // 40 free against 4 purchased must be refused with this message.
        Assert.Contains("Free Quantity cannot be greater than Purchase Quantity", page);
        // No row is written for the refused voucher.
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ManualPurchaseEntry WHERE VoucherNumber = @p0", tag)));
    }

    // A voucher dated on the period's first day is within the period and is saved.
    [Fact]
    public async Task ManualPurchaseEntrySavesAVoucherOfThePeriodsFirstDay()
    {
        var tag = "188P" + NewId();
        var (browser, dist, supplier, item) = await ManualPurchase(tag);
        using var _ = browser;
        // The voucher and bill dates equal the period's FromDate, the lower edge of the range.
        await browser.Post("btnUpdate", ("ddlDistributor", dist), ("ddlSupplier", supplier), ("ddlItem", item), ("txtVoucherNo", tag),
            ("txtVoucherDate", "01-Jan-2000"), ("txtPurchaseQty", "40"), ("txtFreeQty", "4"), ("txtBillDate", "01-Jan-2000"), ("txtExpiryDate", "05-May-2036"));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ManualPurchaseEntry WHERE VoucherNumber = @p0 AND DistributorId = @p1", tag, dist)));
    }

    // Main Form draws CONTROLMASTER's rows as a tree of headings and links; the last heading (Administration, its own) too.
    [Fact]
    public async Task MainFormShowsTheMenuTree()
    {
        // Main Form is tile 3961.000 in menu group 60.000.
        using var browser = await Screen("60.000", "3961.000", "MainForm.aspx");
        Assert.Contains("<a href=\"MainForm.aspx\">Main Form</a>", browser.Html);
        Assert.Contains("<li>Administration<ul>", browser.Html);
    }
}
