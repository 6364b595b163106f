using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 291: UOM Key Master (UOMKeyMaster.aspx, Masters 3410): the conversion keys found by name, exported, each opening
// 144's UOMKeyDetails on its id. The keys are written to the database stand-in by the test.
public class Part291Tests
{
    [Fact]
    public async Task UomKeysAreFoundByNameExportedAndOpenedForEditing()
    {
        string key = "K291 " + Random.Shared.Next(1000000, int.MaxValue);
        Db.Positional("INSERT INTO UOMKey (UOMKey, UOMFormula) VALUES (@p0, 'X*6')", new object[] { key });
        var id = Convert.ToString(Db.Positional("SELECT ID FROM UOMKey WHERE UOMKey = @p0", new object[] { key }));
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('UOMKeyMaster.aspx')", await browser.Post("Btn-3410.000"));
        await browser.Open("UOMKeyMaster.aspx");
        var page = await browser.Post("btSearch", ("txtUOMName", key));
        Assert.Contains("UOMKeyDetails.aspx?id=" + id + "&#39;", page.Replace("'", "&#39;"));
        Assert.Contains("X*6", page);
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_UOMKeyMaster_[^']*)'").Groups[1].Value;
        Assert.Contains(key, Browser.FileText(await browser.Download(file)));
        Assert.Contains(key, Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }

    // A key found, then its formula changed (as its UOMKeyDetails popup saves it, which then presses the list's Refresh).
    [Fact]
    public async Task RefreshShowsTheKeysAsSavedSinceTheSearch()
    {
        string key = "K291 " + Random.Shared.Next(1000000, int.MaxValue);
        Db.Positional("INSERT INTO UOMKey (UOMKey, UOMFormula) VALUES (@p0, 'X*6')", new object[] { key });
        using var browser = await Browser.AdminOnScreen("10.000", "3410.000", "UOMKeyMaster.aspx");
        Assert.Contains("X*6", await browser.Post("btSearch", ("txtUOMName", key)));
        Db.Positional("UPDATE UOMKey SET UOMFormula = 'X*12' WHERE UOMKey = @p0", new object[] { key });
        Assert.Contains("X*12", await browser.Post("btnSelectedRecord"));
    }
}
