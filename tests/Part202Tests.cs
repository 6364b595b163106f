using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 202: Read Session Variables (Administration, 4101 in Database/Data/ControlMaster.sql).
public class Part202Tests
{
    // The admin's session after logging in: each value with its serialized size, and their total. Welcome keeps an open
    // data reader in the session (readerFavourite), which can't be serialized: it is left out, not a failure of the page.
    // The login id, a string of 15 characters, takes 39 bytes: the formatter's header (17), the string's record (its
    // type, a 4-byte id, the length and the 15 characters) and the end (1).
    [Fact]
    public async Task ReadSessionVariablesListsTheSessionsValuesAndTheirSize()
    {
        using var browser = await Browser.AdminOnScreen("60.000", "4101.000", "ReadSessionVariables.aspx");
        Assert.Matches("<option value=\"\\[LoginId\\]=000000000000001[0-9]*,Size=39\"", browser.Html);
        Assert.DoesNotContain("[readerFavourite]", browser.Html);
        long sum = 0;
        foreach (Match m in Regex.Matches(browser.Html, "<option value=\"[^\"]*,Size=([0-9]+)\"")) sum += long.Parse(m.Groups[1].Value);
        var total = Regex.Match(browser.Html, "name=\"TextBox1\"[^>]*value=\"([0-9]+)\"|value=\"([0-9]+)\"[^>]*name=\"TextBox1\"");
        Assert.Equal(sum, long.Parse(total.Groups[1].Value + total.Groups[2].Value));
    }
}
