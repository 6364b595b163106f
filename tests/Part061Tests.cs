using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 061: UOM Master (Database/Data/ControlMaster.sql, 1610), opened from the menu. No built page makes
// units, so the test writes its own to the database stand-in, and takes them out again: other screens read
// the units in Id order (035's item import names its columns after Rows[1]).
public class Part061Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    [Fact]
    public async Task UOMMasterFindsTheUnitByItsDescriptionAndExportsIt()
    {
        var id = Random.Shared.Next(100000, 1000000);
        var tag = id.ToString();
        Run("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity) VALUES (@Id, @Case, 1), (@Id + 1, @Pack, 1)",
            ("@Id", id), ("@Case", "061 Case " + tag), ("@Pack", "061 Pack " + tag));
        try
        {
            using var browser = new Browser();
            await browser.Open("Login.aspx");
            await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
            await browser.Open("Menu.aspx");
            await browser.Post("MenuBtn-10.000");
            Assert.Contains("go('UOMMaster.aspx')", await browser.Post("Btn-1610.000"));
            await browser.Open("UOMMaster.aspx");
            var page = await browser.Post("btSearch", ("txtUOMName", "Case " + tag));
            Assert.Contains("<td>061 Case " + tag + "</td>", page);
            Assert.DoesNotContain("061 Pack " + tag, page);
            Assert.Contains("061 Case " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
            var text = await browser.Post("Text");
            Assert.DoesNotMatch(@"^\s*<", text);
            Assert.Contains("UOMMaster", text);
            Assert.Contains("061 Case " + tag, text);
            Assert.DoesNotContain("061 Pack " + tag, text);
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id IN (@Id, @Id + 1)", ("@Id", id));
        }
    }

    // A user whose right to the screen is taken away while it is open is sent to the menu by the
    // Export posted then, and no file is written for them.
    [Fact]
    public async Task AUserWhoseRightWasTakenAwayExportsNothing()
    {
        var id = Random.Shared.Next(100000, 1000000);
        string user = id.ToString().PadLeft(15, '0'), login = "u061" + id;
        Run("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity) VALUES (@Id, @Case, 1)", ("@Id", id), ("@Case", "061 Case " + id));
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@I, @L, @L, '" + Db.Pw + "', 2, 1, 0)", ("@I", user), ("@L", login));
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1610.000, @I, 0)", ("@I", user));
        try
        {
            using var browser = new Browser();
            await browser.Open("Login.aspx");
            await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
            await browser.Open("UOMMaster.aspx");
            Assert.Contains("<td>061 Case " + id + "</td>", await browser.Post("btSearch", ("txtUOMName", "Case " + id)));
            Run("DELETE FROM ControlAccessRights WHERE ControlId = 1610.000 AND UserId = @I", ("@I", user));
            await browser.Post("Export");
            Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
            Assert.Empty(System.IO.Directory.GetFiles(Browser.SiteFolder(), login + "_UOMMaster_*"));
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id = @Id", ("@Id", id));
        }
    }
}
