using System.Threading.Tasks;
using Xunit;

// Part 274: Manual (Reports, 4501): the page with its grid, which nothing fills (its Page_Load is empty).
public class Part274Tests
{
    [Fact]
    public async Task ManualOpensFromTheMenu()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4501.000", "Manual.aspx");
        Assert.Contains("<title>Manual</title>", browser.Html);
        Assert.Contains("<form", browser.Html);
    }
}
