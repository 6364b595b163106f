using System;
using System.Threading.Tasks;
using Xunit;

// Part 138: pridaTia.SelsalixMiniSalesmanScoreCards, the fuller copy of 024's Executive WOD Score Card (Reports, 1241;
// Part024 tests its report, export and its missing salesman). What this copy adds is its access check: a user whom
// CONTROLACCESSRIGHTS does not give the screen is sent to the menu.
public class Part138Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task AUserWithoutTheRightIsSentToTheMenu()
    {
        string id = NewId(), login = "u138" + id.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@I, @L, @L, '" + Db.Pw + "', 2, 1, 0)", ("@I", id), ("@L", login));
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("SelsalixMiniSalesmanScoreCards.aspx");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.DoesNotContain("ddlSalesman", browser.Html);
    }
}
