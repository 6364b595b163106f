using System.Threading.Tasks;
using Xunit;

// Part 029: Test.aspx (pridaTia.Test), the report viewer that the analysis screens (Sales, Stock, Purchase,
// WOD analysis, Order Fulfilment) open as Test.aspx?ID=<their report's key> once they have put the report's
// query and headings in the session (Part188Tests goes that way from 188's Sales Analysis Metro); what the
// viewer checks for itself is that the user is logged in.
public class Part029Tests
{
    [Fact]
    public async Task ViewerSendsAVisitorWhoIsNotLoggedInToTheLogin()
    {
        using var browser = new Browser();
        var page = await browser.Open("Test.aspx?ID=P029");
        Assert.EndsWith("/DynamicLogin.html", browser.Url.AbsolutePath);
        Assert.Contains("Login.aspx", page);
    }
}
