using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 189, first half: Top 10 Accounts (JALTELIOInventoryTop10.aspx, Reports 4052): the ten customers with the
// largest sales over a period; LS Audit Log Report (LSAuditLogReport.aspx, Reports 4053): the usage log of the users
// below the login. No page in the build writes sales or the usage log: the tests write them. API Data Exchange
// (APIDataExchange.aspx, Transactions 4050): the chosen distributors' masters and invoices read from the data exchange
// API and posted back to it as files (the API's stand-in, stubs/dataexchange, holds its rows in DATAEXCHANGE_DATA).
public class Part189aTests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task TopTenAccountsRanksTheCustomersBySalesValue()
    {
        string dist = NewId(), area = NewId(), item = NewId(), division = NewId(), small = NewId(), large = NewId(), tag = item.TrimStart('0');
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, @p1, @p2);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p3, 1)", dist, "Dist189 " + tag, area, division);
        Run("INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p0, @p1, @p2, @p3)", item, "Item189 " + tag, division, "Seg189 " + tag);
        Run("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, @p1), (@p2, @p3)", small, "Small189 " + tag, large, "Large189 " + tag);
        // Small: 10 at 5 in March (and 100 more in April, outside the period); Large: 20 + 5 at 4 in March.
        Run("INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES" +
            " (@p0, '2025-03-03', @p1, @p3, 10, 0, 5), (@p0, '2025-04-03', @p1, @p3, 100, 0, 5), (@p0, '2025-03-10', @p2, @p3, 20, 0, 4), (@p0, '2025-03-31', @p2, @p3, 5, 1, 4)",
            dist, small, large, item);
        using var browser = await Browser.AdminOnScreen("35.000", "4052.000", "JALTELIOInventoryTop10.aspx");
        Assert.Contains($"<option value=\"{dist}\">Dist189 {tag}</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlDistributor", dist), ("lblFromDt", "1-Mar-2025"), ("lblToDt", "31-Mar-2025"));
        var rows = Regex.Replace(page.Substring(page.IndexOf(">Large189 " + tag) + 1), "<[^>]*>", "|");
        Assert.Matches(@"^Large189 \d+\|+Dist189 \d+\|+25\.00\|+100\.00\|+Small189 \d+\|+Dist189 \d+\|+10\.00\|+50\.00\|", rows);
        // Export writes the shown report to the sheet that its link opens.
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExportExcel", ("ddlDistributor", dist)));
        Assert.Contains("Large189 " + tag, sheet);
        Assert.Contains("Small189 " + tag, sheet);
    }

    // A user below the admin (in PUSER too, where the page lists the users) with two rows of the usage log.
    static (string User, string Tag) UserWithLog()
    {
        string user = NewId(), tag = user.TrimStart('0');
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p2, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p3);" +
            " INSERT INTO PUSER (UserId, Name, IsActive) VALUES (@p0, @p1, 1)", user, "LS189 " + tag, "ls" + tag, Admin);
        Run("INSERT INTO SelsalixAuditLog (UserId, ChangeDateTime, ControlName, ChangeDescription, IpAddress) VALUES" +
            " (@p0, '2025-03-05 10:00', 'Dealer', @p1, '10.1.8.9'), (@p0, '2025-04-02 10:00', 'Dealer', @p2, '10.1.8.9')", user, "Seen189 " + tag, "Later189 " + tag);
        return (user, tag);
    }

    [Fact]
    public async Task LSAuditLogShowsTheChosenUsersRowsOfThePeriod()
    {
        var (user, tag) = UserWithLog();
        var other = UserWithLog();
        using var browser = await Browser.AdminOnScreen("35.000", "4053.000", "LSAuditLogReport.aspx");
        Assert.Contains($"<option value=\"{user}\">LS189 {tag}</option>", browser.Html);
        var page = await browser.Post("btnGo", ("txtFromDate", "1-Mar-2025"), ("txtToDate", "31-Mar-2025"), ("lstUser", user));
        Assert.Contains("Seen189 " + tag, page);
        Assert.Contains("ls" + tag, page);
        Assert.DoesNotContain("Later189 " + tag, page);
        Assert.DoesNotContain("Seen189 " + other.Tag, page);
    }

    [Fact]
    public async Task LSAuditLogWithoutDatesIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4053.000", "LSAuditLogReport.aspx");
        Assert.Contains("Please select date", await browser.Post("btnGo", ("txtFromDate", ""), ("txtToDate", "")));
    }

    [Fact]
    public async Task ApiDataExchangePostsTheChosenDistributorsInvoicesOfTheMonths()
    {
        string dist = NewId(), erp = "E" + dist.TrimStart('0'), other = "O" + dist.TrimStart('0');
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@p0, @p1, @p2)", dist, "Dx189 " + erp, erp);
        var folder = Environment.GetEnvironmentVariable("DATAEXCHANGE_DATA");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "customers.json"), "[{\"Id\":\"1\",\"CustomerCode\":\"C189\",\"Customer\":\"Shop189\"}]");
        File.WriteAllText(Path.Combine(folder, "products.json"), "[{\"Id\":\"1\",\"ProductCode\":\"P189\",\"Product\":\"Item189\"}]");
        File.WriteAllText(Path.Combine(folder, "invoices.json"), "[" +
            $"{{\"Id\":\"1\",\"Stockistcode\":\"{erp}\",\"Date\":\"2025-03-05\",\"Invoice\":\"March-{erp}\",\"Amount\":\"120\"}}," +
            $"{{\"Id\":\"2\",\"Stockistcode\":\"{erp}\",\"Date\":\"2025-04-02\",\"Invoice\":\"April-{erp}\",\"Amount\":\"80\"}}," +
            $"{{\"Id\":\"3\",\"Stockistcode\":\"{other}\",\"Date\":\"2025-03-07\",\"Invoice\":\"Other-{erp}\",\"Amount\":\"50\"}}]");
        using var browser = await Browser.AdminOnScreen("45.000", "4050.000", "APIDataExchange.aspx");
        Assert.Contains($"<option value=\"{erp}\">Dx189 {erp} ({erp})</option>", browser.Html);
        Assert.Contains("<option value=\"{8E}Mar-2025\">Mar-2025</option>", browser.Html);
        var page = await browser.Post("btnUpload", ("lstDistributor", erp), ("ddlFromDate", "{8E}Mar-2025"), ("ddlToDate", "{8E}Mar-2025"));
        Assert.Contains($"Data Uploaded for distributor :{erp} for date 01/Mar/2025 to 31/Mar/2025.", page);
        Assert.Contains("Data Uploaded Successfully for selected Distributors", page);
        // The API got the month's invoice of that distributor (without the first column, Id), and the masters.
        var posted = File.ReadAllText(Path.Combine(folder, "posted", "invoices", $"Invoices_{erp}.txt"));
        Assert.Contains($"Stockistcode|Date|Invoice|Amount", posted);
        Assert.Contains($"{erp}|2025-03-05|March-{erp}|120", posted);
        Assert.DoesNotContain("April-" + erp, posted);
        Assert.DoesNotContain("Other-" + erp, posted);
        Assert.Contains("C189|Shop189", File.ReadAllText(Path.Combine(folder, "posted", "customers", "Customers.txt")));
    }

    [Fact]
    public async Task ApiDataExchangeWithoutDistributorIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("45.000", "4050.000", "APIDataExchange.aspx");
        Assert.Contains("Please select distributor", await browser.Post("btnUpload", ("ddlFromDate", "{8E}Mar-2025"), ("ddlToDate", "{8E}Mar-2025")));
    }
}
