using System.Threading.Tasks;
using Xunit;

// Part 056: pridaTia.AssetTypecClassificationInfo, the fuller copy of 007's Asset Type Classification screen
// (Part007Tests opens it from the menu, saves a pair and checks the missing classification). What this copy
// adds is the login check of its RedirectToLogin control.
public class Part056Tests
{
    [Fact]
    public async Task AssetTypeClassificationSendsAVisitorWhoIsNotLoggedInToTheLogin()
    {
        using var browser = new Browser();
        await browser.Open("AssetTypecClassificationInfo.aspx?TypeId=&ValueId=");
        Assert.EndsWith("/DynamicLogin.html", browser.Url.AbsolutePath);
    }
}
