using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 036: ForgotPassword, reached from the login's Forgot Password link with the login typed there. Its user is
// under the password policy with a security answer; no page of the site makes those, so the test writes them.
public class Part036Tests
{
    static object Sql(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // A user whose answer to question 1 is Blue Hills, on the page that asks it.
    static async Task<(Browser Browser, string Id)> AtForgotPassword()
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var login = "p036" + id.Substring(7);
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, EmailId, AreaId, IsActive) VALUES (@Id, 'P036 User', @Login, 'x', 1, 'p036@example.com', '', 1)",
            ("@Id", id), ("@Login", login));
        Sql("INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED) VALUES (@Id, @Login, 'old', 0, 0, 0)",
            ("@Id", id), ("@Login", login));
        Sql("INSERT INTO PPasswordSecurityAnswer (USERID, QUESTIONID, ANSWER, ATTEMPTS) VALUES (@Id, 1, 'Blue Hills', 0)", ("@Id", id));
        var browser = new Browser();
        await browser.Open("/");
        await browser.Open("Login.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "lnkForgotPassword"), ("txtUserId", login));
        Assert.EndsWith("/ForgotPassword.aspx", browser.Url.AbsolutePath);
        Assert.Contains("selected=\"selected\" value=\"1\">What is the name of your first school?", browser.Html);
        return (browser, id);
    }

    [Fact]
    public async Task TheRightAnswerSetsATemporaryPassword()
    {
        var (browser, id) = await AtForgotPassword();
        using (browser)
        {
            await browser.Post("btnSubmitForgotPass", ("Txtanswer", "blue hills"));
            Assert.EndsWith("/DynamicLogin.html", browser.Url.AbsolutePath);
            Assert.Equal(true, Sql("SELECT ISTEMPPASSWORD FROM PAASSWORDPOLICY WHERE USERID = @Id", ("@Id", id)));
            Assert.Matches("^[0-9a-f]{32}$", (string)Sql("SELECT CURRENTPASSWORD FROM PAASSWORDPOLICY WHERE USERID = @Id", ("@Id", id)));
        }
    }

    [Fact]
    public async Task AWrongAnswerIsRefused()
    {
        var (browser, id) = await AtForgotPassword();
        using (browser)
        {
            await browser.Post("btnSubmitForgotPass", ("Txtanswer", "Green Hills"));
            Assert.Contains("<span id=\"lblmessage\">Security answer is wrong.</span>", browser.Html);
            Assert.Equal("old", Sql("SELECT CURRENTPASSWORD FROM PAASSWORDPOLICY WHERE USERID = @Id", ("@Id", id)));
        }
    }
}
