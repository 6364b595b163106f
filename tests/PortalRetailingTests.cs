/*
 * Drives the retailing reports end to end on data written straight into SalesDB. MakeDealer,
 * MakeItem and MakeCustomer each return a fresh id, Sale writes one sales line linking them, and
 * LoggedIn gives a logged-in browser. Each test posts a report form with cmd and matches the
 * returned HTML. Row collapses whitespace between tags and returns the table row that holds a
 * given text, so assertions can chain cells as <td>…</td><td>…</td>. Invoice numbers are a letter
 * pair per test followed by the dealer id, which makes each line, and its customer code C- plus
 * the invoice, easy to find in a report.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// The portal's retailing reports (161_JALTELIO: Retailing, RetailingDealer, NoBusinessReport, DumpReport, ExceptionReport),
// on dealers, products, customers and sales the tests make in the database stand-in, each test in a month of its own.
public class PortalRetailingTests
{
    /// <summary>
    /// UserId stored on each dealer's allocation row.
    /// </summary>
    const string Admin = "000000000000001";

    // Ids as the program makes them (digits, a number that fits an int: pages compute max(Id) + 1).
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    // A dealer allocated to the admin and validated for its division; returns its id (its ERP code is "D" + id).
    static string MakeDealer()
    {
        var id = NewId();
        // The dealer's name is Dealer + id and its ERP code is D + id; these are the first two
        // cells the reports show.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@p0, @p1, @p2, 1)", id, "Dealer " + id, "D" + id);
        // Allocated to Admin and validated in the same division, DIVR.
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'DIVR', @p1)", id, Admin);
        Sql("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, 'DIVR', 1)", id);
        return id;
    }

    static string MakeItem()
    {
        var id = NewId();
        // The product's name and ERP code are Product + id and P + id.
        Sql("INSERT INTO PItem (ItemId, Item, ERPCode, Division, IsActive) VALUES (@p0, @p1, @p2, 'Retail', 1)", id, "Product " + id, "P" + id);
        return id;
    }

    static string MakeCustomer()
    {
        var id = NewId();
        // A customer with a Party name of Account + id and no ERP code.
        Sql("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, @p1)", id, "Account " + id);
        return id;
    }

    // A sales line of the dealer to the customer (null: a customer code linked to no account).
    static void Sale(string dealer, string invoice, string date, string customer, string item, decimal quantity, decimal price) =>
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, CustomerCode, ItemId, ItemCode, SaleQuantity, PriceToStockiest, LastEditDate) " +
            "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, GETDATE())", dealer, invoice, DateTime.Parse(date), customer, "C-" + invoice, item, "I-" + item, quantity, price);

    static async Task<Browser> LoggedIn()
    {
        var browser = new Browser();
        await browser.Open("/portal/");
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        return browser;
    }

    // The cells of the report row that holds the text.
    static string Row(string html, string text) => Regex.Match(Regex.Replace(html, ">\\s+<", "><"), "<tr>(?:(?!</tr>).)*" + Regex.Escape(text) + ".*?</tr>", RegexOptions.Singleline).Value;

    [Fact]
    public async Task AccountWiseRetailingSumsEachAccountsSales()
    {
        string dealer = MakeDealer(), item = MakeItem(), account = MakeCustomer();
        Sale(dealer, "R1" + dealer, "1991-03-05", account, item, 3, 10.5m);
        Sale(dealer, "R2" + dealer, "1991-03-20", account, item, 2, 10.5m);
        // A sale with a NULL CustomerId, which stays out of the account's totals.
        Sale(dealer, "R3" + dealer, "1991-03-21", null, item, 1, 4m);
        using var browser = await LoggedIn();
        await browser.Open("/portal/Menu/Menus");
        await browser.Open("/portal/Retailing/Index?type=Retailing");
        // Dates are posted as day, short month and year.
        await browser.Post("cmd", ("fromDate", "01-Mar-1991"), ("toDate", "31-Mar-1991"));
        Assert.Contains("/portal/Retailing/AccountWiseReporting", browser.Url.AbsolutePath);
        // The account row shows the id, the name, an empty cell, a quantity of 3 + 2 = 5, then 0,
        // then a value of 5 × 10.5 = 52.5.
        Assert.Matches("<td>" + account + "</td><td>Account " + account + "</td><td></td><td>5(\\.0+)?</td><td>0(\\.0+)?</td><td>52\\.50*</td>", Row(browser.Html, account));
        Assert.Contains("<td>AAAA</td>", Row(browser.Html, "AAAA"));
    }

    [Fact]
    public async Task DealerWiseRetailingTotalsTheDealersInvoices()
    {
        string dealer = MakeDealer(), item = MakeItem(), account = MakeCustomer();
        Sale(dealer, "W1" + dealer, "1991-04-02", account, item, 4, 2.5m);
        Sale(dealer, "W2" + dealer, "1991-04-03", account, item, 6, 2.5m);
        using var browser = await LoggedIn();
        await browser.Open("/portal/RetailingDealer/Index?type=RetailingDealer");
        await browser.Post("cmd", ("fromDate", "01-Apr-1991"), ("toDate", "30-Apr-1991"));
        Assert.Contains("/portal/RetailingDealer/RetailingDealerWise", browser.Url.AbsolutePath);
        // 2 invoices, a quantity of 4 + 6 = 10 and a value of 10 × 2.5 = 25, in the row keyed by
        // the D + id ERP code.
        Assert.Matches("<td>D" + dealer + "</td><td>Dealer " + dealer + "</td><td>2</td><td>10(\\.0+)?</td><td>25(\\.0+)?</td>", Row(browser.Html, "D" + dealer));
        Assert.Contains("ZZZZZ:GRANDTOTAL", browser.Html);
    }

    [Fact]
    public async Task NoBusinessReportListsTheDealersWithoutSales()
    {
        string idle = MakeDealer(), busy = MakeDealer(), item = MakeItem();
        // Only the busy dealer sells in the month.
        Sale(busy, "N1" + busy, "1991-07-10", null, item, 1, 1m);
        using var browser = await LoggedIn();
        await browser.Open("/portal/NoBusinessReport/Index?type=NoBusiness");
        // Range mode (radioGroup 2) over a single month, so there is one month column, headed
        // Month_ plus the month.
        await browser.Post("cmd", ("radioGroup", "2"), ("fromDate", "01-Jul-1991"), ("toDate", "31-Jul-1991"));
        Assert.Contains("<th>Month_Jul 1991</th>", browser.Html);
        string all = browser.Html;
        // The report is paged. Each page link is decoded and opened, and every page's HTML is
        // appended, so both dealers can be looked for on any page.
        foreach (Match page in Regex.Matches(browser.Html, "href=\"([^\"]*page=\\d+[^\"]*)\""))
            all += await browser.Open(System.Net.WebUtility.HtmlDecode(page.Groups[1].Value));
        // The idle dealer's row shows its ERP code, its name, an empty cell and 0.
        Assert.Matches("<td>D" + idle + "</td><td>Dealer " + idle + "</td><td></td><td>0</td>", Row(all, "D" + idle));
        // The dealer with a sale must appear on no page.
        Assert.DoesNotContain("D" + busy, all);
    }

    [Fact]
    public async Task NoBusinessReportAsksForTheMonth()
    {
        using var browser = await LoggedIn();
        await browser.Open("/portal/NoBusinessReport/Index?type=NoBusiness");
        // Month mode (radioGroup 1) posted with a year but no month.
        await browser.Post("cmd", ("radioGroup", "1"), ("year", "1991"));
        Assert.Contains("Please select month", browser.Html);
    }

    [Fact]
    public async Task DumpReportListsTheSalesLines()
    {
        string dealer = MakeDealer(), item = MakeItem(), account = MakeCustomer();
        Sale(dealer, "U1" + dealer, "1991-05-06", account, item, 7, 3m);
        using var browser = await LoggedIn();
        await browser.Open("/portal/DumpReport/Index?type=Dump");
        await browser.Post("cmd", ("radioGroup", "1"), ("fromDate", "01-May-1991"), ("toDate", "31-May-1991"));
        // The line shows the ERP code, the dealer name, the invoice, the date and the account.
        // After the cells in between come quantity 7, an empty cell, price 3 and the value 7 × 3 =
        // 21.
        Assert.Matches("<td>D" + dealer + "</td><td>Dealer " + dealer + "</td><td>U1" + dealer + "</td><td>06 May 1991</td><td>" + account
            + "</td>.*<td>7(\\.0+)?</td><td></td><td>3(\\.0+)?</td><td>21(\\.0+)?</td>", Row(browser.Html, "U1" + dealer));
    }

    [Fact]
    public async Task ExceptionReportShowsTheUnmappedAccounts()
    {
        string dealer = MakeDealer(), item = MakeItem(), account = MakeCustomer();
        // A line with a NULL CustomerId, so its customer code maps to no account.
        Sale(dealer, "E1" + dealer, "1991-06-07", null, item, 2, 5m);
        // A line with a mapped account, which must not appear in the report.
        Sale(dealer, "E2" + dealer, "1991-06-08", account, item, 9, 5m);
        using var browser = await LoggedIn();
        await browser.Open("/portal/ExceptionReport/Index?type=Exception");
        // This form names its date fields transactionfromDate and transactionToDate.
        await browser.Post("cmd", ("transactionfromDate", "01-Jun-1991"), ("transactionToDate", "30-Jun-1991"));
        Assert.Contains("/portal/ExceptionReport/ExceptionReport", browser.Url.AbsolutePath);
        // The unmapped line shows the ERP code, the dealer name, its code C-E1 + id, an empty
        // cell, the Unmapped Account label, 1, a quantity of 2 and a value of 2 × 5 = 10.
        Assert.Matches("<td>D" + dealer + "</td><td>Dealer " + dealer + "</td><td>C-E1" + dealer + "</td><td></td><td>Unmapped Account</td><td>1</td><td>2(\\.0+)?</td><td>10(\\.0+)?</td>", Row(browser.Html, "C-E1" + dealer));
        Assert.DoesNotContain("C-E2" + dealer, browser.Html);
    }
}
