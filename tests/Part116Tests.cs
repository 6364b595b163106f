using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 116: Area Delete (AreaDelete.aspx, reached from 060's Area Tree Options) offers the areas that no area stands
// under and leads on to AreaDeleteLinks.aspx (163's, not in yet); Online Entry (Transactions, 3160) keys in a
// distributor's sales for a day: the test makes a distributor in the admin's area with its entry settings, an item
// of its area and a customer.
public class Part116Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task AreaDeleteOffersTheAreasWithoutChildrenAndLeadsOnWithTheChosenOne()
    {
        string parent = NewId(), child = NewId();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p1), (@p2, 'AREA', @p3);" +
            "INSERT INTO AreaTree (AreaId, ParentId) VALUES (@p2, @p0)", parent, "P116 Parent " + parent, child, "P116 Child " + child);
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('AreaTreeOptions.aspx')", await browser.Post("Btn-1600.000"));
        await browser.Open("AreaTreeOptions.aspx");
        var page = await browser.Post("__EVENTTARGET", ("rdoAreaTreeOptions", "Area Delete"));
        Assert.Equal("/AreaDelete.aspx", browser.Url.AbsolutePath);
        Assert.Contains("P116 Child " + child, page);
        Assert.DoesNotContain("P116 Parent " + parent, page);
        try { await browser.Post("btnNext", ("ddlAreaDelete", child)); }
        catch (Exception) { }
        Assert.Equal("/AreaDeleteLinks.aspx?areaId=" + child, browser.Url.PathAndQuery);
    }

    // A distributor in an area under the admin's, entered by day with cases and units, party, item, chalan and price;
    // its item (12 to a case) relevant in its area, a customer of it and its unknown customer and item; Online Entry opened from the menu with
    // Distributor Sale chosen.
    static async Task<(Browser Browser, string Dist, string Item, string Customer)> Prepare()
    {
        string area = NewId(), dist = NewId(), item = NewId(), customer = NewId(), unknown = NewId();
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, 'P116', @p1);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive, UnkCustomerId, UnkItemId) VALUES (@p2, @p3, @p2, @p1, 1, @p4, @p9); INSERT INTO DistributorMaster (Id) VALUES (@p2);" +
            "INSERT INTO DistributorFileTypeSettings (DistributorId, ModuleType, Period, QtyType, SaleQuantity, FreeQuantity, Voucher, Party, Item, Brand, Chalan, ChalanDate, Price) VALUES (@p2, 1, 6, 11, 'true', 'true', 'false', 'true', 'true', 'false', 'true', 'true', 'true');" +
            "INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p5, @p6, 12); INSERT INTO AreaItemRelevance (AreaId, ItemId, AreaParentId) VALUES (@p1, @p5, @p1);" +
            "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO, AreaId) VALUES (@p7, @p8, 'P116', 'FL2', 'L1', @p1), (@p4, 'Unknown', 'P116', '', '', @p1)",
            Admin, area, dist, "P116 Dist " + dist, unknown, item, "P116 Item " + item, customer, "P116 Party " + customer, NewId());
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('OnlineEntry.aspx')", await browser.Post("Btn-3160.000"));
        await browser.Open("OnlineEntry.aspx");
        Assert.Contains("P116 Dist " + dist, await browser.Post("__EVENTTARGET", ("rbSelection", "0")));
        return (browser, dist, item, customer);
    }

    // The name of a control of the grid's footer (its last row).
    static string Footer(string html, string id) => Regex.Matches(html, "name=\"(gdv\\$\\w+\\$" + id + ")\"").Last().Groups[1].Value;

    [Fact]
    public async Task OnlineEntryKeepsEditsAndDeletesTheSaleKeyedInForTheDay()
    {
        var (browser, dist, item, customer) = await Prepare();
        using (browser)
        {
            Assert.Contains("You have to enter Sale for selected date.", await browser.Post("__EVENTTARGET", ("rbSelection", "0"), ("ddlDist", dist)));
            Assert.Contains("P116 Item " + item, await browser.Post("__EVENTTARGET", ("rbSelection", "0"), ("ddlDist", dist), ("rbCriteria", "2")));
            (string, string)[] chosen = { ("rbSelection", "0"), ("ddlDist", dist), ("rbCriteria", "2"), ("ddlFill", item), ("txtInvoiceDate", "2025-01-15") };
            var page = await browser.Post("btnGo", chosen);
            Assert.Contains("btnInsert", page);
            page = await browser.Post(Footer(page, "btnInsert"), Array.ConvertAll(new[] {
                ("txtCustomerID", "P116 Party"), ("hdfGridCustomerId", customer), ("txtSaleQuantity", "2"), ("txtSaleQuantityB", "5"),
                ("txtFreeQuantity", "1"), ("txtChalanNumber", "CH116"), ("txtChalanDate", "2025-01-10"), ("txtPriceToStockiest", "450") }, f => (Footer(page, f.Item1), f.Item2))
                .Concat(chosen).ToArray());
            Assert.Contains("Record inserted successfully.", page);
            Assert.Contains("P116 Party " + customer, page);
            Assert.Equal(29, Convert.ToInt32(Sql("SELECT SaleQuantity FROM ManualSalesEntry WHERE DistributorId = @p0 AND CustomerId = @p1 AND ItemId = @p2 AND VoucherDate = '2025-01-15' AND IsDelete = 0", dist, customer, item)));
            Assert.Equal(29, Convert.ToInt32(Sql("SELECT SaleQuantity FROM Sales WHERE DistributorId = @p0 AND CustomerId = @p1 AND ItemId = @p2 AND VoucherDate = '2025-01-15' AND ChalanNumber = 'CH116'", dist, customer, item)));
            Assert.Equal(new DateTime(2025, 1, 15), Convert.ToDateTime(Sql("SELECT LastInvoiceDate FROM PDistributor WHERE DistributorId = @p0", dist)));
            // Edit: the changed entry is kept under the old one's Id, the old one as deleted, and its sale is changed.
            page = await browser.Post(Regex.Match(page, "name=\"(gdv\\$\\w+\\$btnEdit)\"").Groups[1].Value, chosen);
            page = await browser.Post(Regex.Match(page, "name=\"(gdv\\$\\w+\\$btnUpdate)\"").Groups[1].Value,
                chosen.Append((Regex.Match(page, "name=\"(gdv\\$\\w+\\$txtSaleQuantity)\"").Groups[1].Value, "3")).ToArray());
            Assert.Contains("Record saved successfully.", page);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ManualSalesEntry WHERE DistributorId = @p0 AND IsDelete = 1 AND SaleQuantity = 29 AND Id = (SELECT Id FROM ManualSalesEntry WHERE DistributorId = @p0 AND IsDelete = 0 AND SaleQuantity = 41)", dist)));
            Assert.Equal(41, Convert.ToInt32(Sql("SELECT SaleQuantity FROM Sales WHERE DistributorId = @p0 AND ChalanNumber = 'CH116'", dist)));
            // Delete: the entry is kept as deleted, its sale goes, and the empty grid still offers its row to add.
            page = await browser.Post(Regex.Match(page, "name=\"(gdv\\$\\w+\\$btnDelete)\"").Groups[1].Value, chosen);
            Assert.DoesNotContain("P116 Party " + customer, page);
            Assert.Contains("btnInsert", page);
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ManualSalesEntry WHERE DistributorId = @p0 AND IsDelete = 1", dist)));
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM Sales WHERE DistributorId = @p0", dist)));
            Assert.Contains("Transaction posting successful", await browser.Post("btnProcessData", chosen));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ManualSalesEntry WHERE DistributorId = @p0 AND TransUpdateFlag = 1", dist)));
        }
    }

    [Fact]
    public async Task OnlineEntryAsksForTheDistributorFirst()
    {
        var (browser, dist, item, customer) = await Prepare();
        using (browser)
        {
            Assert.Contains("Please select Distributor", await browser.Post("btnGo", ("rbSelection", "0"), ("ddlDist", "Select Distributor")));
        }
    }
}
