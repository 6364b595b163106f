using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 235: Company Details (CompanyDetails.aspx), the popup that 053's Company Master (Masters 1533) opens from a row's
// Edit: the company's name, alias and competitor flag saved, and its posted items moved to the competitors' list
// (prPostTransactionsCompany). The test makes the company and its item.
public class Part235Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task EditFromCompanyMasterSavesTheCompanyAndPostsItsItemsAsACompetitors()
    {
        string company = NewId(), item = NewId(), tag = "P235 " + company.TrimStart('0');
        Run("INSERT INTO CompanyMaster (Id, Name, Alias, IsCompetitor) VALUES (@p0, @p1, 'OWN', 0)", company, tag + " Own");
        Run("INSERT INTO PItem (ItemId, Item, CompanyId) VALUES (@p0, @p1, @p2); INSERT INTO PItemMaster (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, tag + " Soap", company);
        using var browser = await Browser.AdminOnScreen("10.000", "1533.000", "CompanyMaster.aspx");
        await browser.Post("btnGo", ("txtName", tag));
        var edit = Regex.Match(browser.Html, @"__doPostBack\(&#39;([^&]*lnkEdit)&#39;").Groups[1].Value;
        var popup = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", edit)), @"href='(CompanyDetails\.aspx\?ID=[^']*)'").Groups[1].Value;
        Assert.Equal("CompanyDetails.aspx?ID=" + company, popup);
        await browser.Open(popup);
        Assert.Contains($"value=\"{tag} Own\"", browser.Html);
        Assert.DoesNotMatch("name=\"btnUpdate\"[^>]*disabled", browser.Html);  // the admin's 'Company Master - Update' right
        // An alias of more than 20 characters is refused with the page's message, and nothing is saved.
        Assert.Contains("Route Name not more than 20 characters.", await browser.Post("btnUpdate", ("txtName", tag + " Rival"), ("txtAlias", "AN ALIAS FAR TOO LONG"), ("IsCompetitor", "on")));
        Assert.Equal(tag + " Own", Run("SELECT Name FROM CompanyMaster WHERE Id = @p0", company));
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", tag + " Rival"), ("txtAlias", "RIVAL"), ("IsCompetitor", "on")));
        Assert.Equal(tag + " Rival|RIVAL|1", Run("SELECT Name + '|' + Alias + '|' + CAST(CAST(IsCompetitor AS int) AS varchar) FROM CompanyMaster WHERE Id = @p0", company));
        Assert.Equal(tag + " Soap", Run("SELECT Item FROM PItemMasterCompetition WHERE ItemId = @p0", item));
        Assert.Null(Run("SELECT Item FROM PItemMaster WHERE ItemId = @p0", item));
    }
}
