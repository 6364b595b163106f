using System.Threading.Tasks;
using Xunit;

// Part 111: pridaTia.PriceListMaster, the fuller copy of 067's Price List Master (Part067Tests opens it from the menu,
// 1670, finds a price list by name and exports it). What this copy adds is the login check of its RedirectToLogin control.
public class Part111Tests
{
    [Fact]
    public async Task PriceListMasterSendsAVisitorWhoIsNotLoggedInToTheLogin()
    {
        using var browser = new Browser();
        await browser.Open("PriceListMaster.aspx");
        Assert.EndsWith("/DynamicLogin.html", browser.Url.AbsolutePath);
    }
}
