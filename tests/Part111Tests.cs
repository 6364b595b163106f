using System;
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

    [Fact]
    public async Task PriceListMasterSearchesAgainFromALaterPage()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), name = "0 P111 " + tag;
        int id = Random.Shared.Next(100000, 2000000) * 30;
        for (int i = 1; i <= 21; i++)
            Db.Positional("INSERT INTO PriceListMaster (ID, PriceListDescription) VALUES (@p0, @p1)", new object[] { id + i, $"{name} {i:00}" });
        using var browser = await Browser.AdminOnMenu();
        await browser.Open("PriceListMaster.aspx");
        await browser.Post("btSearch", ("txtName", name));
        Assert.Contains("<td>" + name + " 21</td>", await browser.Post("none", ("__EVENTTARGET", "dgRightNav"), ("__EVENTARGUMENT", "NEXT"), ("txtName", name)));
        // On the second page, a search with one page of results shows its first page.
        Assert.Contains("<td>" + name + " 01</td>", await browser.Post("btSearch", ("txtName", name + " 01")));
    }
}
