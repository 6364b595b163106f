using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 202: Read Session Variables (Administration, 4101 in Database/Data/ControlMaster.sql).
public class Part202Tests
{
    // The admin's session after logging in: each value with its serialized size, and their total. Welcome keeps an open
    // data reader in the session (readerFavourite), which can't be serialized: it is left out, not a failure of the page.
    [Fact]
    public async Task ReadSessionVariablesListsTheSessionsValuesAndTheirSize()
    {
        using var browser = await Browser.AdminOnScreen("60.000", "4101.000", "ReadSessionVariables.aspx");
        var size = Regex.Match(browser.Html, "<option value=\"\\[LoginId\\]=000000000000001[0-9]*,Size=([0-9]+)\"").Groups[1].Value;
        Assert.True(int.Parse(size) > 15);
        Assert.DoesNotContain("[readerFavourite]", browser.Html);
        var total = Regex.Match(browser.Html, "name=\"TextBox1\"[^>]*value=\"([0-9]+)\"|value=\"([0-9]+)\"[^>]*name=\"TextBox1\"");
        Assert.True(long.Parse(total.Groups[1].Value + total.Groups[2].Value) > int.Parse(size));
    }
}
