/*
 * Drives the new-dispatch flow for one order placed on a distillery. Order seeds the rows the
 * dispatch screen joins: a user and distillery, an area mapped to the admin, a distributor,
 * received and placed orders, and one earlier dispatch. OpenDispatch walks the menu and frames to
 * the order's detail page and returns that page. The tests post quantities and then read
 * DispatchMaster and DispatchDetails back, finding the new dispatch by a tagged remark.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 118: New Dispatch Detail, the dispatch of an order placed on a distillery. Order Dispatched (Transactions, 1993)
// opens the dispatch window (Dispatch.htm), whose New Dispatch (126) lists the orders with cases left to dispatch and
// opens a row's dispatch in its Detail frame. 118's AddNewTile is a copy (052's is built).
public class Part118Tests
{
    /// <summary>
    /// The admin's user id, mapped to each new area in Order.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Passes (name, value) pairs to the named-parameter helper; each name includes its @.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Same 15-digit padding as elsewhere: 1234567 becomes 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An order of the distributor placed on a new distillery: 10 cases of each item, 4 of the first already dispatched.
    static (string Distillery, string Distributor, string Placed) Order(string tag, params string[] items)
    {
        // Every row gets a fresh random id, so rows left by other runs don't join with these.
        string distillery = NewId(), user = NewId(), dist = NewId(), area = NewId(), received = NewId(), placed = NewId(), dispatch = NewId();
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@Id, @Name, 1)", ("@Id", user), ("@Name", "Distillery118 " + tag));
        Run("INSERT INTO DistilleryMaster (Id, UserId) VALUES (@Id, @User)", ("@Id", distillery), ("@User", user));
        // The area is its own parent, a one-level hierarchy.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id)", ("@Id", area));
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id)", ("@User", Admin), ("@Id", area));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@Id, @Name, @Area)", ("@Id", dist), ("@Name", "Dist118 " + tag), ("@Area", area));
        Run("INSERT INTO OrderReceivedMaster (Id, DistributorId) VALUES (@Id, @Dist)", ("@Id", received), ("@Dist", dist));
        Run("INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date) VALUES (@Id, @Recv, @Distillery, GETDATE())",
            ("@Id", placed), ("@Recv", received), ("@Distillery", distillery));
        // Each item is placed with 10 cases; with no items the order has no lines, and items[0]
        // below throws.
        foreach (var item in items)
            Run("INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@Id, @Item, 10)", ("@Id", placed), ("@Item", item));
        Run("INSERT INTO DispatchMaster (Id, OrderPlacedId, DistilleryId, DistributorId, Date) VALUES (@Id, @Placed, @Distillery, @Dist, GETDATE())",
            ("@Id", dispatch), ("@Placed", placed), ("@Distillery", distillery), ("@Dist", dist));
        // Only the first item has an earlier dispatch, of 4 cases, which leaves it 10 − 4 = 6 to
        // dispatch.
        Run("INSERT INTO DispatchDetails (OrderId, ItemId, Qty) VALUES (@Id, @Item, 4)", ("@Id", dispatch), ("@Item", items[0]));
        // The distributor is returned too, so a test can match the saved dispatch by it.
        return (distillery, dist, placed);
    }

    /// <summary>
    /// Order items go to ItemMaster, while the item added on the screen in the second test goes to
    /// PItem.
    /// </summary>
    static string Item(string name)
    {
        string id = NewId();
        Run("INSERT INTO ItemMaster (Id, Name) VALUES (@Id, @Name)", ("@Id", id), ("@Name", name));
        return id;
    }

    // From the menu: Order Dispatched, Add (the dispatch window), its New Dispatch frame, the distillery's orders, and the
    // order's row, which opens its dispatch in the Detail frame.
    static async Task<(Browser, string)> OpenDispatch(string distillery, string placed)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('OrderDispatched.aspx')", await browser.Post("Btn-1993.000"));
        await browser.Open("OrderDispatched.aspx");
        Assert.Contains("mywin.location.href='Dispatch.htm'", await browser.Post("btnAdd"));
        var window = await browser.Open("Dispatch.htm");
        Assert.Contains("<frame name=\"Detail\"", window);
        // The Order frame's address is read from the frameset rather than fixed in the test.
        await browser.Open(Regex.Match(window, "<frame name=\"Order\" src=\"([^\"]+)\"").Groups[1].Value);
        // Decoded so the quotes in each row's script can be matched literally.
        var page = WebUtility.HtmlDecode(await browser.Post("btnSearch", ("ddlDistillery", distillery)));
        // The order's row points the Detail frame at NewDispatchDetail.aspx with ORDERID set to
        // the placed order; the test opens that address itself, as the frame would.
        var detail = Regex.Match(page, "frames\\['Detail'\\]\\.location='(NewDispatchDetail\\.aspx\\?ORDERID=" + placed + "[^']*)'").Groups[1].Value;
        // An empty match means the order was not listed for the distillery.
        Assert.NotEqual("", detail);
        return (browser, await browser.Open(detail));
    }

    [Fact]
    public async Task AnOrdersCasesLeftAreDispatched()
    {
        // Dropping the leading zeros gives a short tag for names and remarks.
        string tag = NewId().TrimStart('0'), item = Item("Item118 " + tag);
        var (distillery, dist, placed) = Order(tag, item);
        var (browser, page) = await OpenDispatch(distillery, placed);
        using var _ = browser;
        // 10 cases placed, 4 dispatched: 6 left.
        Assert.Contains($"<td>Item118 {tag}</td><td>6.00</td>", page);
        // gvDetail$ctl02 is the grid's first data row, so 5 of the 6 cases left are entered.
        page = await browser.Post("btnSave", ("txtRemark", "Rem118" + tag), ("gvDetail$ctl02$txtPlacedCase", "5"));
        Assert.Contains("Saved Successfully", page);
        // The tagged remark singles out the new dispatch from the one Order seeded earlier.
        var dispatch = (string)Run("SELECT Id FROM DispatchMaster WHERE Remarks = @R AND OrderPlacedId = @P AND DistilleryId = @D AND DistributorId = @Dist",
            ("@R", "Rem118" + tag), ("@P", placed), ("@D", distillery), ("@Dist", dist));
        // The saved line holds the 5 cases typed, not the 6 left.
        Assert.Equal(5m, Convert.ToDecimal(Run("SELECT Qty FROM DispatchDetails WHERE OrderId = @Id AND ItemId = @Item", ("@Id", dispatch), ("@Item", item))));
    }

    [Fact]
    public async Task AnItemAddedToTheDispatchIsSavedWithTheOrdersCases()
    {
        string tag = NewId().TrimStart('0'), item = Item("Item118 " + tag), added = NewId();
        // PItem gives the item a size, which the drop-down shows as name-size.
        Run("INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@Id, @Name, '750ML')", ("@Id", added), ("@Name", "Added118 " + tag));
        var (distillery, _, placed) = Order(tag, item);
        var (browser, page) = await OpenDispatch(distillery, placed);
        using var b = browser;
        Assert.Contains($"<option value=\"{added}\">Added118 {tag}-750ML</option>", page);
        // The cases typed for the order's item stay in its box when an item is added.
        page = await browser.Post("btnAdd", ("gvDetail$ctl02$txtPlacedCase", "2"), ("ddlItem", added), ("txtCases", "3"));
        Assert.Matches($"<td>Item118 {tag}</td><td>6.00</td><td><input [^>]*value=\"2\"", page);
        // The added item has nothing placed, so its column of cases left shows 0.
        Assert.Matches($"<td>Added118 {tag}-750ML</td><td>0</td><td><input [^>]*value=\"3\"", page);
        page = await browser.Post("btnSave", ("txtRemark", "Add118" + tag));
        Assert.Contains("Saved Successfully", page);
        var dispatch = (string)Run("SELECT Id FROM DispatchMaster WHERE Remarks = @R", ("@R", "Add118" + tag));
        Assert.Equal(2m, Convert.ToDecimal(Run("SELECT Qty FROM DispatchDetails WHERE OrderId = @Id AND ItemId = @Item", ("@Id", dispatch), ("@Item", item))));
        // Both lines are saved, each with the cases entered for it.
        Assert.Equal(3m, Convert.ToDecimal(Run("SELECT Qty FROM DispatchDetails WHERE OrderId = @Id AND ItemId = @Item", ("@Id", dispatch), ("@Item", added))));
    }
}
