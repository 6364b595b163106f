using System;
using System.Threading.Tasks;
using Xunit;

// Part 241: Settings.aspx, the Change Password screen that Espirit.master's Settings button opens: the current password
// (kept as its MD5 text) checked, the new one checked against the site's PasswordPolicy.xml and kept. The user is
// written to the database stand-in by the test; the login takes the password as typed and compares its MD5 text.
public class Part241Tests
{
    static string Md5(string text) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(text))).ToLowerInvariant();

    // The new password holds a letter outside ASCII, as anyone may type: it is kept in the MD5 form that the login reads.
    [Fact]
    public async Task APasswordIsChangedOnlyFromTheCurrentOneAndToOneThatFollowsThePolicy()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), login = "p241" + id.TrimStart('0');
        Db.Positional("INSERT INTO UserMaster (Id, Name, Login, Password, Type, EmailId, IsActive, LoginStatus) VALUES (@p0, @p1, @p1, @p2, 2, @p3, 1, 0)", new object[] { id, login, Md5("Old@pass1"), login + "@p241.example" });
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "Old@pass1"));
        Assert.EndsWith("/Welcome.aspx", browser.Url.AbsolutePath);
        await browser.Open("Settings.aspx");
        Assert.Contains("Current password do not match.", await browser.Post("btnSubmitPassword", ("txtCurrentPass", "Wrong@pass1"), ("txtNewPass", "Nëw@pass2"), ("txtConfNewPass", "Nëw@pass2")));
        Assert.Contains("Please, Check password policy!", await browser.Post("btnSubmitPassword", ("txtCurrentPass", "Old@pass1"), ("txtNewPass", "short"), ("txtConfNewPass", "short")));
        Assert.Equal(Md5("Old@pass1"), Db.Positional("SELECT Password FROM UserMaster WHERE Id = @p0", new object[] { id }));
        Assert.Contains("Your password has been changed successfully.", await browser.Post("btnSubmitPassword", ("txtCurrentPass", "Old@pass1"), ("txtNewPass", "Nëw@pass2"), ("txtConfNewPass", "Nëw@pass2")));
        Assert.Equal(Md5("Nëw@pass2"), Db.Positional("SELECT Password FROM UserMaster WHERE Id = @p0", new object[] { id }));
        // The user's mail (the mailer's queue) tells of the change without the password.
        string queue = System.IO.File.ReadAllText(System.IO.Path.Combine(Browser.SiteFolder(), "Mailer", "PendingMail.xml"));
        Assert.Contains($"Your login is {login} and your password is changed.", queue);
        Assert.DoesNotContain("Nëw@pass2", queue);
        using var again = new Browser();
        await again.Open("Login.aspx");
        await again.Post("btLogin", ("txtUserId", login), ("txtPassword", "Nëw@pass2"));
        Assert.EndsWith("/Welcome.aspx", again.Url.AbsolutePath);
    }
}
