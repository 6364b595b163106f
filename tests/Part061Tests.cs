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
            Assert.DoesNotContain("<form", text);
            Assert.Contains("UOMMaster", text);
            Assert.Contains("061 Case " + tag, text);
            Assert.DoesNotContain("061 Pack " + tag, text);
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id IN (@Id, @Id + 1)", ("@Id", id));
        }
    }
}
