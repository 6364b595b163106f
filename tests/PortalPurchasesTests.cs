/*
 * Covers the transaction bank reports end to end. MakeDealer writes a dealer, its allocation and
 * an item in one batch. Sale and Purchase add voucher lines, OpenReport logs in and opens a
 * report's form, and each test posts that form with btnView. Results are read with Row, which
 * isolates the dealer's table row and strips its whitespace, and with Num, which matches a number
 * cell with or without trailing decimal zeros; the export tests read the workbook through Exported
 * instead. Expected cells are counts, sums and stock balances worked out from the lines each test
 * writes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// The portal's transaction bank reports (TransactionBank1, SNS, PurchaseAndSales, Purchases): each test makes a
// dealer allocated to the admin with its purchases and sales in a month of its own (no page of the build makes
// them, so they go to the database stand-in directly), posts the report's form for that month and reads the
// dealer's row.
public class PortalPurchasesTests
{
    /// <summary>
    /// UserId stored on each dealer's DistributorDivisionSalesman row.
    /// </summary>
    const string Admin = "000000000000001";

    // Ids as the program makes them (15 digits, a number that fits an int: pages compute max(Id) + 1).
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Runs a statement or a batch on a connection of its own and binds each (name, value) pair as
    /// given. The names must therefore match the placeholders, @ included.
    /// </summary>
    static void Sql(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    // A dealer allocated to the admin and an item; gives (dealer id, dealer name, item id).
    static (string Dealer, string Name, string Item) MakeDealer()
    {
        // The dealer's name embeds its id so that Row can find its row; the ERP code is the id
        // too.
        string dealer = NewId(), item = NewId(), name = "Dealer " + dealer;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, IsActive) VALUES (@D, @N, @D, 1);"
            + " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, @V, @U);"
            + " INSERT INTO PItem (ItemId, Item, ERPCode, DivisionId, IsActive) VALUES (@I, @I, @I, @V, 1)",
            ("@D", dealer), ("@N", name), ("@V", NewId()), ("@U", Admin), ("@I", item));
        return (dealer, name, item);
    }

    /// <summary>
    /// One sales line with free quantity 0. Only the transfer test sets CustomerCode to something
    /// other than an empty code.
    /// </summary>
    static void Sale(string dealer, string item, string date, string customerCode, decimal qty, decimal price) =>
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity, CustomerCode, PriceToStockiest) VALUES (@D, @V, @Dt, @I, @Q, 0, @C, @P)",
            ("@D", dealer), ("@V", NewId()), ("@Dt", date), ("@I", item), ("@Q", qty), ("@C", customerCode), ("@P", price));

    /// <summary>
    /// One purchase line with free quantity 0 at the given rate.
    /// </summary>
    static void Purchase(string dealer, string item, string date, decimal qty, decimal rate) =>
        Sql("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity, Rate) VALUES (@D, @V, @Dt, @I, @Q, 0, @R)",
            ("@D", dealer), ("@V", NewId()), ("@Dt", date), ("@I", item), ("@Q", qty), ("@R", rate));

    /// <summary>
    /// Logs in and then opens the report's form page, so the test's next Post goes to that form.
    /// </summary>
    static async Task<Browser> OpenReport(string url)
    {
        var browser = new Browser();
        await browser.Open("/portal/");
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        await browser.Open(url);
        return browser;
    }

    // The cells of the report row that names the dealer.
    static string Row(string html, string dealerName)
    {
        // Starting from a <tr>, the pattern runs up to the dealer's name and on to the next </tr>
        // without ever crossing a </tr>, so the match is the single row holding the name.
        // Singleline lets it span lines, and Escape keeps the name literal.
        var row = Regex.Match(html, "<tr>((?:(?!</tr>).)*" + Regex.Escape(dealerName) + "(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
        Assert.True(row.Success, "no row for " + dealerName);
        // All whitespace is removed, so the cells abut as <td>…</td><td>…</td> and several Num
        // patterns can be chained directly.
        return Regex.Replace(row.Groups[1].Value, @"\s+", "");
    }

    /// <summary>
    /// For example, Num("10") matches &lt;td&gt;10&lt;/td&gt;, &lt;td&gt;10.0&lt;/td&gt; or
    /// &lt;td&gt;10.00&lt;/td&gt;, but not &lt;td&gt;100&lt;/td&gt;.
    /// </summary>
    static string Num(string n) => "<td>" + Regex.Escape(n) + @"(\.0+)?</td>";

    [Fact]
    public async Task RetailingTotalsTheDealersSalesToACustomerLeavingTransfersOut()
    {
        var (dealer, name, item) = MakeDealer();
        var customer = NewId();
        // A customer whose id, party and ERP code are all the same value; the first two sales go
        // to it.
        Sql("INSERT INTO PCustomer (CustomerId, Party, ERPCode) VALUES (@C, @C, @C)", ("@C", customer));
        var transfer = NewId();
        // A DistributorMaster row whose TransferCode is the customer code of the third sale.
        Sql("INSERT INTO DistributorMaster (Id, TransferCode) VALUES (@Id, @T)", ("@Id", NewId()), ("@T", transfer));
        Sale(dealer, item, "1987-01-05", customer, 4, 2.5m);
        Sale(dealer, item, "1987-01-20", customer, 6, 2.5m);
        Sale(dealer, item, "1987-01-21", transfer, 100, 1);
        using var browser = await OpenReport("/portal/TransactionBank1/TBank1?type=tr");
        await browser.Post("btnView", ("fromDate", "1987-01-01"), ("toDate", "1987-01-31"));
        // Posting btnView lands on the Retailing1 result page.
        Assert.Contains("/portal/TransactionBank1/Retailing1", browser.Url.AbsolutePath);
        // 2 invoices, a quantity of 4 + 6 = 10 and a value of 10 × 2.5 = 25. The 100-unit sale to
        // the transfer code counts in none of them.
        Assert.Matches("<td>2</td>" + Num("10") + Num("25"), Row(browser.Html, name));
    }

    [Fact]
    public async Task RetailingWithoutDatesAsksForThem()
    {
        using var browser = await OpenReport("/portal/TransactionBank1/TBank1?type=tr");
        // Posted with no date fields at all.
        await browser.Post("btnView");
        Assert.Contains("Please select FromDate and ToDate", browser.Html);
    }

    [Fact]
    public async Task StockAndSalesCarriesTheOpeningStockToTheClosing()
    {
        var (dealer, name, item) = MakeDealer();
        // A purchase in the month before the posted one, which forms the opening stock of 20.
        Purchase(dealer, item, "1987-02-03", 20, 1);
        Purchase(dealer, item, "1987-03-04", 5, 1);
        Sale(dealer, item, "1987-03-10", "", 10, 1);
        using var browser = await OpenReport("/portal/SNS/TBank?type=ts");
        await browser.Post("btnView", ("fromDate", "1987-03-01"), ("toDate", "1987-03-31"));
        Assert.Contains("/portal/SNS/Sns", browser.Url.AbsolutePath);
        // Opening 20, purchased 5, sold 10, closing 20 + 5 − 10 = 15.
        Assert.Matches(Num("20") + Num("5") + Num("10") + Num("15"), Row(browser.Html, name));
    }

    [Fact]
    public async Task StockAndSalesListsOnlyTheDealerTicked()
    {
        var (dealer, name, item) = MakeDealer();
        var (other, otherName, otherItem) = MakeDealer();
        Purchase(dealer, item, "1987-09-03", 7, 1);
        Purchase(other, otherItem, "1987-09-04", 9, 1);
        using var browser = await OpenReport("/portal/SNS/TBank?type=ts");
        // hidden_dealer and hidden_dName list both dealers, but dealers carries only the first as
        // ticked.
        await browser.Post("btnView", ("fromDate", "1987-09-01"), ("toDate", "1987-09-30"),
            ("hidden_dealer", dealer + "," + other), ("hidden_dName", name + "," + otherName), ("dealers", dealer));
        // The ticked dealer shows an opening of 0 and 7 purchased.
        Assert.Matches(Num("0") + Num("7"), Row(browser.Html, name));
        Assert.DoesNotContain(otherName, browser.Html);
    }

    // The report's Export to Excel as the user clicks it (the link answers with the file's name, which Download serves):
    // the workbook's rows, each its cells' text joined by '|'.
    static async Task<string> Exported(Browser browser, string download)
    {
        // The href is HTML-encoded in the page, with & written as &amp;, so it is decoded before
        // being opened. The response body is the file's name.
        var name = await browser.Open(System.Net.WebUtility.HtmlDecode(Regex.Match(browser.Html, "id=\"excel\" href=\"([^\"]*)\"").Groups[1].Value));
        var cells = Part100aTests.Cells(await browser.Download(download + "?file=" + Uri.EscapeDataString(name)), "sheet1.xml");
        // Cells are grouped by the integer row number in their reference. Each row's cells, empty
        // ones kept, are joined with |, and the rows are joined with newlines.
        return string.Join("\n", cells.GroupBy(c => int.Parse(Regex.Match(c.Key, @"\d+").Value)).Select(row => string.Join("|", row.Select(c => c.Value))));
    }

    [Fact]
    public async Task RetailingExportsItsRowsToExcel()
    {
        var (dealer, name, item) = MakeDealer();
        Sale(dealer, item, "1987-06-05", "", 4, 2.5m);
        Sale(dealer, item, "1987-06-20", "", 6, 3);
        using var browser = await OpenReport("/portal/TransactionBank1/TBank1?type=tr");
        await browser.Post("btnView", ("fromDate", "1987-06-01"), ("toDate", "1987-06-30"));
        // 2 lines, a quantity of 4 + 6 = 10 and a value of 4 × 2.5 + 6 × 3 = 28, which ends the
        // row.
        Assert.Matches(Regex.Escape(name) + @"\|2\|10(\.0+)?\|28(\.0+)?(\n|$)", await Exported(browser, "/portal/TransactionBank1/Download"));
    }

    [Fact]
    public async Task PurchaseAndSalesIndexBandsTheDealersPurchasesAgainstItsSales()
    {
        var (dealer, name, item) = MakeDealer();
        Purchase(dealer, item, "1987-04-02", 11, 1);
        Sale(dealer, item, "1987-04-12", "", 10, 1);
        using var browser = await OpenReport("/portal/PurchaseAndSales/Index?type=tps");
        await browser.Post("btnView", ("fromDate", "1987-04-01"), ("toDate", "1987-04-30"));
        Assert.Contains("/portal/PurchaseAndSales/PurchaseAndSale", browser.Url.AbsolutePath);
        // 11 bought and 10 sold: the index 1.1 falls in the band up to 1.2 (Normal).
        Assert.Matches(Num("11") + Num("10") + @".*<td>1\.2_1\.10*</td>", Row(browser.Html, name));
    }

    [Fact]
    public async Task StockAndSalesExportsItsRowsToExcel()
    {
        var (dealer, name, item) = MakeDealer();
        // A purchase in the month before the posted one, which forms the opening stock.
        Purchase(dealer, item, "1987-07-03", 20, 1);
        Purchase(dealer, item, "1987-08-04", 5, 1);
        Sale(dealer, item, "1987-08-10", "", 10, 1);
        using var browser = await OpenReport("/portal/SNS/TBank?type=ts");
        await browser.Post("btnView", ("fromDate", "1987-08-01"), ("toDate", "1987-08-31"));
        // \b keeps the 20 from matching the tail of a longer number. The opening 20, purchase 5,
        // sale 10 and closing 15 must be adjacent cells.
        Assert.Matches(Regex.Escape(name) + @"\|.*\b20\|5\|10\|15(\n|\||$)", await Exported(browser, "/portal/SNS/Download"));
    }

    [Fact]
    public async Task PurchasesListsTheDealersInvoicesAtThePriceListAndTheirTotal()
    {
        var (dealer, name, item) = MakeDealer();
        Purchase(dealer, item, "1987-05-02", 5, 2);
        Purchase(dealer, item, "1987-05-09", 3, 4);
        using var browser = await OpenReport("/portal/Purchases/Index?type=pr");
        // ToDate, with a capital T, is this form's field name.
        await browser.Post("btnView", ("fromDate", "1987-05-01"), ("ToDate", "1987-05-31"));
        Assert.Contains("/portal/Purchases/Purchases", browser.Url.AbsolutePath);
        // The dealer's total is 5 × 2 + 3 × 4 = 22.
        Assert.Matches(@"Total Purchase Value\(Of all the selected dealer\)= 22(\.0+)?<", browser.Html);
        // Row takes the first row naming the dealer, and the test expects it to be the invoice of
        // 5 at rate 2, worth 10.
        Assert.Matches(Num("5") + Num("10"), Row(browser.Html, name));
    }
}
