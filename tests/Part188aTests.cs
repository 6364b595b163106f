using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 188, first half: Client Details (the popup of 005's Client Master) and Order Received (the popup of 035's
// Order Master). No page in the build makes clients' areas, distributors or items, so the test writes its own.
public class Part188aTests
{
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static async Task<Browser> Screen(string group, string id, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    // Client Master finds the client; its link opens Client Details, which loads the client and saves the new name.
    static async Task<Browser> ClientDetailsOf(string id, string name)
    {
        var browser = await Screen("10.000", "1055.000", "ClientMaster.aspx");
        var page = await browser.Post("btnGo", ("txtName", name));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + name).Groups[1].Value;
        Assert.Contains("ClientDetails.aspx?id=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        await browser.Open("ClientDetails.aspx?id=" + id);
        return browser;
    }

    [Fact]
    public async Task ClientDetailsUpdatesTheClient()
    {
        string id = NewId(), area = NewId().PadLeft(15, '0'), tag = "188C" + id;
        Sql("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@p0, @p1, @p1, '2026-01-31')", int.Parse(id), tag + " Old");
        Sql("INSERT INTO ClientAreaMapping (ClientId, AreaId) VALUES (@p0, @p1)", int.Parse(id), area);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1)", area, tag + " Area");
        using var browser = await ClientDetailsOf(id, tag + " Old");
        Assert.Contains("value=\"" + tag + " Area\"", browser.Html);
        await browser.Post("btnUpdate", ("txtClientName", tag + " New"), ("txtClientAlias", tag + " NewAlias"));
        Assert.Equal(tag + " NewAlias", Sql("SELECT ClientAlias FROM ClientMaster WHERE Client = @p0", tag + " New"));
    }

    [Fact]
    public async Task ClientDetailsRefusesAnEmptyName()
    {
        string id = NewId(), area = NewId().PadLeft(15, '0'), tag = "188E" + id;
        Sql("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@p0, @p1, @p1, '2026-01-31')", int.Parse(id), tag);
        Sql("INSERT INTO ClientAreaMapping (ClientId, AreaId) VALUES (@p0, @p1)", int.Parse(id), area);
        using var browser = await ClientDetailsOf(id, tag);
        Assert.Contains("Please enter client name", await browser.Post("btnUpdate", ("txtClientName", ""), ("txtClientAlias", tag + " X")));
        Assert.Equal(tag, Sql("SELECT Client FROM ClientMaster WHERE ClientId = @p0", int.Parse(id)));
    }

    // Order Master's Add New opens Order Received: a distributor of admin's area, an item line added, then saved.
    [Fact]
    public async Task OrderReceivedSavesANewOrderWithItsLines()
    {
        string top = NewId().PadLeft(15, '0'), area = NewId().PadLeft(15, '0'), dealer = NewId().PadLeft(15, '0'), item = NewId().PadLeft(15, '0'), size = NewId().PadLeft(15, '0');
        var tag = "188O" + dealer.Substring(9);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dealer, tag + " Dealer", area);
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", item, tag + " Rum");
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'ITEMSIZE', '750ml')", size);
        Sql("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'ITEMSIZE', @p1)", item, size);

        using var browser = await Screen("45.000", "1353.000", "OrderMaster.aspx");
        Assert.Contains("OrderReceived.aspx?ORDERID=", await browser.Post("btnAddNew"));
        var page = await browser.Open("OrderReceived.aspx?ORDERID=");
        Assert.Contains("<option value=\"" + dealer + "\">" + tag + " Dealer</option>", page);
        Assert.Contains("<option value=\"" + item + "\">" + tag + " Rum-750ml</option>", page);
        page = await browser.Post("btnAdd", ("ddlDistributor", dealer), ("ddlItem", item), ("txtCases", "12"));
        Assert.Contains(tag + " Rum-750ml", page);
        await browser.Post("btnSave", ("ddlDistributor", dealer), ("ddlItem", item), ("txtContact", tag + " Contact"), ("txtRemarks", tag),
            ("txtIndentDate", "03-May-2034"), ("txtDispatchDate", "10-May-2034"));
        var order = (string)Sql("SELECT Id FROM OrderReceivedMaster WHERE DistributorId = @p0 AND Remarks = @p1 AND Contact = @p2", dealer, tag, tag + " Contact");
        Assert.NotNull(order);
        Assert.Equal(12m, Convert.ToDecimal(Sql("SELECT Cases FROM OrderReceivedDetails WHERE OrderId = @p0 AND ItemId = @p1", order, item)));
    }
}
