using System.Threading.Tasks;
using Xunit;

// Part 110: Add Generation Rate (Transactions, 2100), the generation-rate popup of the scheme details screens,
// which keep the chosen items in the session; from the menu no items are chosen, so it shows none, and Submit keeps the
// (empty) rates and closes the popup.
public class Part110Tests
{
    [Fact]
    public async Task SubmitKeepsTheRatesAndClosesThePopup()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('AddGenerationRate.aspx')", await browser.Post("Btn-2100.000"));
        var page = await browser.Open("AddGenerationRate.aspx");
        Assert.Contains("id=\"Table1\"", page);
        page = await browser.Post("btnSubmit");
        Assert.Contains("self.window.close();", page);
    }
}
