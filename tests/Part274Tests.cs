using System.Threading.Tasks;
using Xunit;

// Part 274: Manual (Reports, 4501): the page with its grid, which nothing fills (its Page_Load is empty).
public class Part274Tests
{
    [Fact]
    public async Task ManualOpensFromTheMenu()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4501.000", "Manual.aspx");
        // The page built by its class (its form's view state) and its grid, which nothing fills, rendered empty (no table),
        // as it stays when posted back.
        Assert.Contains("id=\"__VIEWSTATE\"", browser.Html);
        Assert.DoesNotContain("<table", browser.Html);
        Assert.DoesNotContain("<table", await browser.Post("__EVENTARGUMENT"));
    }
}
