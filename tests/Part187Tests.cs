using System;
using System.Threading.Tasks;
using Xunit;

// Part 187: Pending Order Status Report (SelrarenPendingOrderStatusReport.aspx, Reports 3930): the booked orders that no
// invoice answers yet; Salesman Target Vs Achievement Report (zylemminisalesmantargetvsachievementreport.aspx, class
// SelsalixMiniSalesmanTargetVsAchievementReport, Reports 3931): a salesman's targets, brand by brand and market by
// market, against his customers' sales. No page in the build takes salesmen's orders or targets: the tests write them.
public class Part187Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // The Target Vs Achievement page names its state level by SeqNo 2: the shipped levels are put back first.
    static Task<Browser> OpenFromMenu(string tile, string page)
    {
        AreaLevels.Restore();
        return Browser.AdminOnScreen("35.000", tile, page);
    }

    // A salesman under the admin, an outlet of his (allotted to him in CustomerDivisionSalesman, of the distributor
    // and class given) and an item of 12 a case; returns their ids.
    static (string Salesman, string Customer, string Item) SalesmanOutletItem(string tag, string distributor = null, string customerClass = null)
    {
        string salesman = NewId(), customer = NewId(), item = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001');" +
            "INSERT INTO PCustomer (CustomerId, Party, DefaultDistributorId, CustomerClassId, CustomerClass) VALUES (@p2, @p3, @p4, @p5, @p6);" +
            "INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p2, @p0);" +
            "INSERT INTO PItem (ItemId, Item, BPC, BrandId, Brand) VALUES (@p7, @p8, 12, @p7, @p9)",
            salesman, "187 Salesman " + tag, customer, "187 Outlet " + tag, (object)distributor ?? DBNull.Value,
            (object)customerClass ?? DBNull.Value, customerClass == null ? DBNull.Value : "187 Class " + tag, item, "187 Item " + tag, "187 Brand " + tag);
        return (salesman, customer, item);
    }

    [Fact]
    public async Task PendingOrderStatusListsTheOrdersNotYetInvoiced()
    {
        var tag = NewId().Substring(8);
        var distributor = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1)", distributor, "187 Distributor " + tag);
        var (salesman, customer, item) = SalesmanOutletItem(tag, distributor);
        // Order 1: 2 cases and 3 units (27), 10 dispatched, not invoiced; order 2: invoiced.
        int pending = Random.Shared.Next(1000000, int.MaxValue), invoiced = pending - 1;
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p0, @p2, '2031-03-05 10:00', @p3);" +
            "INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId, InvoiceNumber) VALUES (@p1, @p2, '2031-03-04 10:00', @p3, 'INV-1');" +
            "INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, SmallDispatchQuanity) VALUES (@p0, @p4, 2, 3, 10), (@p1, @p4, 1, 0, 0)",
            pending, invoiced, int.Parse(customer), salesman, item);

        using var browser = await OpenFromMenu("3930.000", "SelrarenPendingOrderStatusReport.aspx");
        Assert.Contains($"<option value=\"{salesman}\">187 Salesman {tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{distributor}\">187 Distributor {tag}</option>", browser.Html);
        var page = await browser.Post("btnGenerate", ("ddlExecutive", salesman), ("ddlDistributor", distributor));
        Assert.Contains($"<td>{pending}</td><td>05 Mar 2031</td><td>187 Salesman {tag}</td><td>187 Outlet {tag}</td><td>187 Distributor {tag}</td><td>27</td><td>10</td><td>17</td>", page);
        Assert.DoesNotContain($"<td>{invoiced}</td>", page);
        Assert.Contains($"<td>187 Outlet {tag}</td>", Browser.FileText(await browser.PostForPopupFile("btnExportExcel")));
    }

    [Fact]
    public async Task SalesmanTargetVsAchievementShowsBrandsAndMarkets()
    {
        var tag = NewId().Substring(8);
        var cls = NewId();
        var (salesman, customer, item) = SalesmanOutletItem(tag, null, cls);
        // The financial year the page offers first (it starts in April) and its May.
        var today = DateTime.Today;
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        string fyear = $"{start}-{start + 1}";
        var may = new DateTime(start, 5, 10);
        Run("INSERT INTO SalesmanTarget (UserId, ItemId, Year, Month, Quantity) VALUES (@p0, @p1, @p2, 5, 200), (@p0, @p1, @p2, 6, 999);" +
            "INSERT INTO CustomerTarget (CustomerId, Year, Month, Quantity) VALUES (@p3, @p2, 5, 80);" +
            "INSERT INTO Sales (CustomerId, ItemId, VoucherDate, SaleQuantity) VALUES (@p3, @p1, @p4, 50), (@p3, @p1, @p5, 7)",
            salesman, item, fyear, customer, may, may.AddMonths(1));

        using var browser = await OpenFromMenu("3931.000", "zylemminisalesmantargetvsachievementreport.aspx");
        Assert.Contains($"<option value=\"{salesman}\">187 Salesman {tag}</option>", browser.Html);
        Assert.Contains($">{fyear}</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlSalesman", salesman), ("ddlFyear", start.ToString()), ("ddlPeriod", "5"), ("ddlCustomerClass", cls));
        Assert.Contains($"<td>187 Brand {tag}</td><td>200.00</td><td>50.00</td><td>25.00</td>", page);
        Assert.Contains($"<td>187 Outlet {tag}</td><td>187 Class {tag}</td><td>80.00</td><td>50.00</td><td>62.50</td>", page);
        Assert.Contains($"187 Outlet {tag}", Browser.FileText(await browser.PostForPopupFile("btnExport")));
    }

    [Fact]
    public async Task SalesmanTargetVsAchievementAsksForASalesman()
    {
        using var browser = await OpenFromMenu("3931.000", "zylemminisalesmantargetvsachievementreport.aspx");
        Assert.Matches("id=\"lblErrorMsg\"[^>]*>Select Salesman <", await browser.Post("btnGo", ("ddlSalesman", "Select Salesman "), ("ddlPeriod", "5")));
    }

    [Fact]
    public async Task SalesmanTargetVsAchievementExportBeforeGoFindsNoData()
    {
        using var browser = await OpenFromMenu("3931.000", "zylemminisalesmantargetvsachievementreport.aspx");
        Assert.Matches("id=\"lblErrorMsg\"[^>]*>Data not found<", await browser.Post("btnExport"));
    }
}
