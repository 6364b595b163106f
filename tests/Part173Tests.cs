/*
 * Tests of the scheme search page, each run on its own seeded data. OpenFromMenu writes three
 * schemes and a customer of the admin's, reaches the page through the menu, checks that the
 * licence type is offered and returns the browser with the values the test needs. The first test
 * searches for 15 March under that licence and checks the results, the text and Excel exports, and
 * the detail page. The second test sends a malformed date and expects it to be refused.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 173: Scheme Master (SchemeMaster.aspx, Transactions 3820): the schemes found by name, a day they run on, licence type,
// item and area (prLoadScheme), each name opening 167's SchemeDetails_TORNEVIO on its id, with Excel and text exports.
// The test makes the schemes and a customer of the admin's with their licence type.
public class Part173Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    /// <summary>
    /// Controls on this page sit inside a content placeholder, so every posted field and button
    /// name needs this prefix.
    /// </summary>
    const string P = "ctl00$ContentPlaceHolder1$";

    static async Task<(Browser, string Tag, int Id, string Licence)> OpenFromMenu()
    {
        // An eight-digit id keeps id + 2 within int and makes the tag unique to this run; every
        // scheme name contains the tag.
        int id = Random.Shared.Next(10000000, 100000000);
        string tag = id.ToString(), licence = tag.PadLeft(15, '0');
        // Three schemes: id runs in March under the licence, id + 1 in March under licence '0', id
        // + 2 in May under the licence. On 15 March with the licence, only id matches.
        // ControlValue stores the licence wrapped in single quotes, so @p6 is passed already
        // quoted.
        Sql("INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate) VALUES (@p0, @p3, '2026-03-01', '2026-03-31'), (@p1, @p4, '2026-03-01', '2026-03-31'), (@p2, @p5, '2026-05-01', '2026-05-31');" +
            "INSERT INTO SchemeDetails (SchemeId, ControlId, ControlValue) VALUES (@p0, 'LICENCETYPE', @p6), (@p1, 'LICENCETYPE', '''0'''), (@p2, 'LICENCETYPE', @p6);" +
            "INSERT INTO PCustomer (CustomerId, Party, LICENCETYPE, LicenceTypeId) VALUES (@p7, @p8, @p9, @p7); INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p7, '000000000000001')",
            id, id + 1, id + 2, $"P173 {tag} March", $"P173 {tag} Other", $"P173 {tag} May", $"'{licence}'", licence, "P173 Party " + tag, "P173 Licence " + tag);
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('SchemeMaster.aspx')", await browser.Post("Btn-3820.000"));
        Assert.Contains($"<option value=\"{licence}\">P173 Licence {tag}</option>", await browser.Open("SchemeMaster.aspx"));
        return (browser, tag, id, licence);
    }

    [Fact]
    public async Task GoFindsTheSchemesOfTheLicenceTypeOnTheDayAndExportsThem()
    {
        var (browser, tag, id, licence) = await OpenFromMenu();
        using var _ = browser;
        var page = await browser.Post(P + "btnGo", (P + "txtSchemeName", "P173 " + tag), (P + "lblFromDt", "15-Mar-2026"), (P + "ddlLicenceType", licence));
        Assert.Contains($"SchemeDetails_TORNEVIO.aspx?id={id}'", page);
        Assert.Contains($"P173 {tag} March", page);
        Assert.DoesNotContain($"P173 {tag} Other", page);
        Assert.DoesNotContain($"P173 {tag} May", page);
        // Posted after Go in the same session, with no filter fields; the test expects it to
        // export the schemes just found.
        var text = Browser.FileText(await browser.PostForFile(P + "Text"));
        Assert.Contains($"P173 {tag} March", text);
        Assert.DoesNotContain($"P173 {tag} May", text);
        var sheet = Browser.FileText(await browser.PostForPopupFile(P + "Export"));
        Assert.Contains($"P173 {tag} March", sheet);
        Assert.DoesNotContain($"P173 {tag} Other", sheet);
        Assert.Contains($"value=\"P173 {tag} March\"", await browser.Open($"SchemeDetails_TORNEVIO.aspx?id={id}"));
    }

    [Fact]
    public async Task GoWithAnUnreadableDateIsRefused()
    {
        var (browser, tag, _, _) = await OpenFromMenu();
        using var __ = browser;
        // "Mars" is not a three-letter month, so the dd-MMM-yyyy format fails.
        var page = await browser.Post(P + "btnGo", (P + "txtSchemeName", "P173 " + tag), (P + "lblFromDt", "15-Mars-2026"));
        Assert.Contains("Invalid Date, Enter date in 'dd-MMM-yyyy' format", page);
        Assert.DoesNotContain($"P173 {tag} March", page);
    }
}
