using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 276: pridaTia.PriceListDetails, the fuller version of 013's Price List (Masters 1130; Part013Tests make a price
// list through it). What this version adds: its RedirectToLogin control sends a visitor who has not logged in, coming
// from the site's own pages, to the login entry.
public class Part276Tests
{
    [Fact]
    public async Task PriceListSendsAVisitorWhoIsNotLoggedInToTheLogin()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        var page = Encoding.UTF8.GetString(await browser.Download("PriceListDetails.aspx?ID="));
        Assert.Equal(Encoding.UTF8.GetString(await browser.Download("DynamicLogin.html")), page);
    }
}
