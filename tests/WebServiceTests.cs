/*
 * Calls the customer history autocomplete, the SOAP customer lookup and the dashboard percentage
 * service over HTTP, from a session logged in as admin, and checks each answer's shape and values.
 * MakeCustomer inserts PCustomer rows straight into the SalesDB database and can link a row to a
 * user through CustomerDivisionSalesman. Each test takes a fresh random prefix from NewId, so only
 * its own rows match. Soap wraps a method and its parameter elements in a SOAP 1.1 envelope in the
 * tempuri namespace, and results are read back in that namespace.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Data.SqlClient;
using Xunit;

// The web services of 164_DTOClass, called over HTTP from a logged-in session as their callers send them.
// No page in the build makes customers, so the tests write theirs to the database stand-in directly.
public class WebServiceTests
{
    /// <summary>
    /// The 15-digit id that customers are allocated to so that the logged-in admin sees them.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// Result elements come back in this namespace, so lookups must qualify element names with it.
    /// </summary>
    static readonly XNamespace Tempuri = "http://tempuri.org/";

    static async Task<Browser> LoggedIn()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        return browser;
    }

    // Ids as the program makes them (15 digits, a number that fits an int: pages compute max(Id) + 1).
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A customer named party (history name history); allocated to the user when userId is given.
    static string MakeCustomer(string party, string history, string userId)
    {
        // The port comes from SQL_PORT and falls back to 1433, the SQL Server default.
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        var id = NewId();
        using var cmd = new SqlCommand("INSERT INTO PCustomer (CustomerId, Party, PartyHistory) VALUES (@Id, @Party, @History)", conn);
        cmd.Parameters.AddWithValue("@Id", id);
        cmd.Parameters.AddWithValue("@Party", party);
        cmd.Parameters.AddWithValue("@History", history);
        cmd.ExecuteNonQuery();
        // A null userId leaves the customer unallocated; the tests use such rows as ones the
        // services must leave out.
        if (userId != null)
        {
            using var link = new SqlCommand("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@Id, @Division, @User)", conn);
            link.Parameters.AddWithValue("@Id", id);
            // Each link gets its own random division id.
            link.Parameters.AddWithValue("@Division", NewId());
            link.Parameters.AddWithValue("@User", userId);
            link.ExecuteNonQuery();
        }
        return id;
    }

    /// <summary>
    /// method names both the opening and the closing body element, and parameters are inserted as
    /// given, with no escaping.
    /// </summary>
    static string Soap(string method, string parameters) =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
        + $"<{method} xmlns=\"http://tempuri.org/\">{parameters}</{method}></soap:Body></soap:Envelope>";

    [Fact]
    public async Task CustomerHistoryAutocompleteListsTheUsersCustomersForThePrefix()
    {
        var prefix = "Svc" + NewId();
        var mine = MakeCustomer(prefix + " Stores", prefix + " Stores (was Corner Shop)", Admin);
        // This row shares the prefix but has no allocation, so it must be filtered out and only
        // mine returned.
        MakeCustomer(prefix + " Traders", prefix + " Traders", null);
        using var browser = await LoggedIn();
        // As the AutoCompleteExtender posts to ServicePath/ServiceMethod.
        var json = await browser.PostBody("Customer_history.asmx/GetCust_name", "application/json; charset=utf-8",
            JsonSerializer.Serialize(new { prefixText = prefix, count = 10 }));
        // The JSON answer wraps the list in d, and each entry is itself a JSON string that has to
        // be parsed again.
        var items = JsonDocument.Parse(json).RootElement.GetProperty("d").EnumerateArray()
            .Select(e => JsonDocument.Parse(e.GetString()).RootElement).ToList();
        var item = Assert.Single(items);
        // First carries PartyHistory, not Party, and Second is the customer id with a P in front.
        Assert.Equal(prefix + " Stores (was Corner Shop)", item.GetProperty("First").GetString());
        Assert.Equal("P" + mine, item.GetProperty("Second").GetString());
    }

    [Fact]
    public async Task CustHistoryAnswersSoapWithTheUsersPartiesForThePrefix()
    {
        var prefix = "Svc" + NewId();
        // Beta is inserted before Alpha, so the expected order checks that the answer is in name
        // order, not insertion order; Gamma is unallocated and must not appear.
        MakeCustomer(prefix + " Beta", prefix + " Beta", Admin);
        MakeCustomer(prefix + " Alpha", prefix + " Alpha", Admin);
        MakeCustomer(prefix + " Gamma", prefix + " Gamma", null);
        using var browser = await LoggedIn();
        var xml = await browser.PostBody("cust_history.asmx", "text/xml; charset=utf-8",
            Soap("GetCust_name", $"<prefixText>{prefix}</prefixText>"), "http://tempuri.org/GetCust_name");
        var parties = XDocument.Parse(xml).Descendants(Tempuri + "GetCust_nameResult").Elements().Select(e => e.Value);
        Assert.Equal(new[] { prefix + " Alpha", prefix + " Beta" }, parties);
    }

    [Fact]
    public async Task DashboardChartServiceAnswersSoapWithTheShareInPercent()
    {
        using var browser = await LoggedIn();
        var xml = await browser.PostBody("DashboardChartService.asmx", "text/xml; charset=utf-8",
            Soap("PercentagePerState", "<Month>Apr</Month><Region>North</Region><State>Punjab</State>"
                + "<SalesPerLevelOneSelected>45</SalesPerLevelOneSelected><TotalSalesValue>360</TotalSalesValue>"),
            "http://tempuri.org/PercentagePerState");
        // 45 of 360 is 45 / 360 × 100 = 12.5, given back with two decimals as 12.50.
        Assert.Equal("12.50", XDocument.Parse(xml).Descendants(Tempuri + "PercentagePerStateResult").Single().Value);
    }
}
