/*
 * Drives the /portal login form over HTTP to check three things: admin/admin reaches Home and the
 * menu, a wrong password brings back the credentials message, and the autocomplete lookups send an
 * anonymous caller to the login form. Each test starts its own Browser, and AtPortalLogin gives
 * one already on the form. The last test seeds a dealer, a customer link and a customer through Db
 * before logging in, so the lookup has a row to find.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// The MVC portal (161_JALTELIO) under /portal: its own log in, Home and Menu.
public class PortalTests
{
    static async Task<Browser> AtPortalLogin()
    {
        var browser = new Browser();
        await browser.Open("/portal/");
        // Checks that the page is the login form before a test posts to it, so a later failure
        // points to the log in and not to a wrong page.
        Assert.Contains("name=\"UserName\"", browser.Html);
        return browser;
    }

    [Fact]
    public async Task LoggingInReachesHomeAndMenu()
    {
        using var browser = await AtPortalLogin();
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        Assert.EndsWith("/portal/Home/Index", browser.Url.AbsolutePath);
        Assert.Contains("Welcome Administrator", browser.Html);
        var menu = await browser.Open("/portal/Menu/Menus");
        Assert.Contains("<a href=\"/portal/Home/Index\">Home</a>", menu);
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using var browser = new Browser();  // posted to the action's own route, Account/LogIn, as to the form's
        // Sent with no prior visit to the form, so the refusal is checked for a bare form post as
        // well as for the button click on the next lines.
        await browser.PostBody("/portal/Account/LogIn", "application/x-www-form-urlencoded", "UserName=admin&Password=wrong");
        Assert.Contains("Please check your credentials.", browser.Html);
        await browser.Open("/portal/");
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "wrong"));
        Assert.Contains("Please check your credentials.", browser.Html);
        // After a refusal the form is shown again, so the user can retry.
        Assert.Contains("name=\"UserName\"", browser.Html);
    }

    [Fact]
    public async Task AccountCodesAskForTheLogInFirst()
    {
        using var anonymous = new Browser();
        // Each lookup is opened with no log in, and the answer must be the login form instead of
        // data.
        foreach (var url in new[] { "Checkbox/getAutoCompleteAccountCode", "Checkbox/getAutoCompleteDealers", "Checkbox/getDealerDetails", "Checkbox/getAutoCompleteItems", "Checkbox/GetMajor",
            "InvoiceEnquiry/getEnquiryReportDetails", "InvoiceEnquiry/getInvoiceNumber", "InvoiceEnquiry/getProductCode", "InvoiceEnquiry/getCustomerName", "InvoiceEnquiry/getDealerName",
            "InvoiceEnquiry/getJALTELIOAccountCode", "SSPUsageLog/getAutoCompleteUsers" })
            Assert.Contains("name=\"UserName\"", await anonymous.Open("/portal/" + url + "?Prefix=A"));
        // Logged in: the accounts that a dealer allocated to the admin links its customers to, by the code's first digits.
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), dealer = tag.PadLeft(15, '0'), account = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');  // a customer id as the program makes them (other pages cast it to int)
        // The values fill @p0, @p1 and @p2 in order: dealer, account and the shop name. The link's
        // TargetId points at the new PCustomer row.
        Db.Positional("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', '000000000000001');"
            + " INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p0, @p0, @p1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p1, @p2)", new object[] { dealer, account, "Shop " + tag });
        using var browser = await AtPortalLogin();
        await browser.Post("btnLogin", ("UserName", "admin"), ("Password", "admin"));
        // The prefix is the account without its last two digits, so 000000001234567 gives
        // 0000000012345, and the lookup has to match on leading digits, not on the whole code.
        await browser.Open("/portal/Checkbox/getAutoCompleteAccountCode?Prefix=" + account[..^2]);
        // Expects a JSON pair with the account code under Name and the customer's Party under
        // Account.
        Assert.Contains("{\"Name\":\"" + account + "\",\"Account\":\"Shop " + tag + "\"}", browser.Html);
    }
}
