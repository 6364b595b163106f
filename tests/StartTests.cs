using System.Threading.Tasks;
using Xunit;

public class StartTests
{
    [Fact]
    public async Task LoginEntryOpensTheLoginForm()
    {
        using var browser = new Browser();
        var entry = await browser.Open("/");
        Assert.Contains("Login.aspx", entry);
        var login = await browser.Open("Login.aspx");
        Assert.Contains("name=\"txtUserId\"", login);
        Assert.Contains("name=\"txtPassword\"", login);
        Assert.Contains("name=\"btLogin\"", login);
    }
}
