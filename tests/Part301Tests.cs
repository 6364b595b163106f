using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 301, User Alert Details (pridaTia.UserAlertDetails, served as UserAlertDetails.aspx): the popup that a user's
// Alert Details button in 180's User Details opens (?Id=<user>&Page=User): a box for each alert type (SubGroupMaster's
// AlertType group), saved in UserAlertDetails and in the user's PUSER column of that type; a Telegram value without
// its TOKENID|CHATID bar is refused.
public class Part301Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<(Browser, string user, string button)> OpenFromUserDetails()
    {
        string user = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        Sql("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p2, 1, 1); INSERT INTO PUSER (UserId, Name, IsActive, Type) VALUES (@p0, @p1, 1, 1)",
            user, "301 User " + tag, "u301" + tag);
        var browser = await Browser.AdminOnMenu();
        await browser.Open("UserDetails.aspx?id=" + user);
        var opened = await browser.Post("btnAlertDetails");
        Assert.Contains("UserAlertDetails.aspx?Id=" + user + "&Page=User", opened);
        var page = await browser.Open("UserAlertDetails.aspx?Id=" + user + "&Page=User");
        Assert.Contains("SMS : ", page);
        Assert.Contains("Telegram : ", page);
        var button = Regex.Match(page, "<input type=\"submit\" name=\"([^\"]+)\" value=\"Update\"").Groups[1].Value;
        Assert.NotEqual("", button);
        return (browser, user, button);
    }

    [Fact]
    public async Task AlertNumbersAreSavedForTheUser()
    {
        var (browser, user, button) = await OpenFromUserDetails();
        using var _ = browser;
        var page = await browser.Post(button, ("txtSMS", "9876543210"), ("txtTELEGRAM", "TOK301|CHAT301"));
        Assert.Contains("Saved SMS, Saved TELEGRAM, ", page);
        Assert.Equal("9876543210", Sql("SELECT Value FROM UserAlertDetails WHERE UserId = @p0 AND GroupId = 'SMS'", user));
        Assert.Equal("TOK301|CHAT301", Sql("SELECT Value FROM UserAlertDetails WHERE UserId = @p0 AND GroupId = 'TELEGRAM'", user));
        Assert.Equal("9876543210", Sql("SELECT SMS FROM PUSER WHERE UserId = @p0", user));
        Assert.Equal("TOK301|CHAT301", Sql("SELECT TELEGRAM FROM PUSER WHERE UserId = @p0", user));
        // Opened again, the popup shows the saved values.
        page = await browser.Open("UserAlertDetails.aspx?Id=" + user + "&Page=User");
        Assert.Matches("name=\"txtSMS\"[^>]*value=\"9876543210\"|value=\"9876543210\"[^>]*name=\"txtSMS\"", page);
    }

    [Fact]
    public async Task TelegramWithoutChatIdIsRefused()
    {
        var (browser, user, button) = await OpenFromUserDetails();
        using var _ = browser;
        var page = await browser.Post(button, ("txtSMS", "9876543210"), ("txtTELEGRAM", "TOK301"));
        Assert.Contains("TELEGRAM not Saved, Enter TELEGRAM like TOKENID + '|' + CHATID", page);
        Assert.Null(Sql("SELECT Value FROM UserAlertDetails WHERE UserId = @p0 AND GroupId = 'TELEGRAM'", user));
        // The other types are saved in the user's PUSER columns all the same.
        Assert.Equal("9876543210", Sql("SELECT SMS FROM PUSER WHERE UserId = @p0", user));
    }

    [Fact]
    public async Task ARefusedTelegramKeepsTheOneSavedBefore()
    {
        var (browser, user, button) = await OpenFromUserDetails();
        using var _ = browser;
        await browser.Post(button, ("txtSMS", "9876543210"), ("txtTELEGRAM", "TOK301|CHAT301"));
        Assert.Contains("TELEGRAM not Saved", await browser.Post(button, ("txtSMS", "9876543211"), ("txtTELEGRAM", "TOK302")));
        Assert.Equal("TOK301|CHAT301", Sql("SELECT Value FROM UserAlertDetails WHERE UserId = @p0 AND GroupId = 'TELEGRAM'", user));
    }
}
