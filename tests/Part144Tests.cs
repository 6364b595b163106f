/*
 * Each test reaches UOMKeyDetails through the admin menu and the UOMKeyMaster list, drives its
 * Update and Delete buttons, and checks the UOMKey table directly by SQL. The popup's close script
 * is the sign that a save or delete went through, and a refusal shows as the page's message
 * instead. Keys carry a random tag, so rows from separate runs do not meet.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 144: UOM Key (UOMKeyDetails.aspx, the Add of 291's UOMKeyMaster, Masters 3410; opened on ?id= by its rows): a unit
// of measure conversion key and its formula added, changed and deleted; a key in use twice or a blank one is refused.
public class Part144Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    /// <summary>
    /// A number from 1000000 up to just below int.MaxValue, as text, which makes each key unique.
    /// </summary>
    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    /// <summary>
    /// Besides opening the page, checks that button 3410 leads to UOMKeyMaster and that the list
    /// opens UOMKeyDetails; with no id the details page is in its add mode.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('UOMKeyMaster.aspx')", await browser.Post("Btn-3410.000"));
        Assert.Contains("window.open('UOMKeyDetails.aspx'", await browser.Open("UOMKeyMaster.aspx"));
        await browser.Open("UOMKeyDetails.aspx");
        return browser;
    }

    [Fact]
    public async Task UomKeyIsAddedChangedAndDeleted()
    {
        string key = "K144 " + Tag();
        using var browser = await FromTheMenu();
        Assert.Contains("UOM Key", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtUOMKey", key), ("txtFormula", "X*12")));
        // The page does not show the new row's ID, so it is looked up by the key just saved.
        var id = Convert.ToString(Sql("SELECT ID FROM UOMKey WHERE UOMKey = @p0", key));
        Assert.Equal("X*12", Sql("SELECT UOMFormula FROM UOMKey WHERE ID = @p0", id));

        // Opened on ?id=, the page shows the stored formula. Updating changes that same ID's
        // formula to X*24 rather than adding a second row.
        await browser.Open("UOMKeyDetails.aspx?id=" + id);
        Assert.Contains("value=\"X*12\"", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtFormula", "X*24")));
        Assert.Equal("X*24", Sql("SELECT UOMFormula FROM UOMKey WHERE ID = @p0", id));

        await browser.Open("UOMKeyDetails.aspx?id=" + id);
        Assert.Contains("self.window.close()", await browser.Post("btnDelete"));
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UOMKey WHERE ID = @p0", id)));
    }

    [Fact]
    public async Task UomKeyThatIsBlankOrInUseIsRefused()
    {
        string key = "Twice144 " + Tag();
        using var browser = await FromTheMenu();
        // A formula of one space counts as blank and is refused. The same key with formula X then
        // saves.
        Assert.Contains("Please Enter Key and Formula.", await browser.Post("btnUpdate", ("txtUOMKey", key), ("txtFormula", " ")));
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtUOMKey", key), ("txtFormula", "X")));
        // A fresh add-mode page, so the second add of the key meets the stored one. The count of 1
        // shows the refusal wrote nothing.
        await browser.Open("UOMKeyDetails.aspx");
        Assert.Contains("Key Already Exists.", await browser.Post("btnUpdate", ("txtUOMKey", key), ("txtFormula", "Y")));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UOMKey WHERE UOMKey = @p0", key)));
    }

    // A key in use, then a second popup opened on another key: the first popup's Delete still finds its own key in use.
    [Fact]
    public async Task UomKeyInUseIsNotDeletedAfterAnotherKeyIsOpened()
    {
        string used = "R144" + Tag(), other = "O144" + Tag(), item = Tag().PadLeft(15, '0');
        // The used key is referenced twice by its name: as a UOMMaster row's UOMKey and as an
        // item's ReportingUOMId. The other key is referenced nowhere.
        Sql("INSERT INTO UOMKey (UOMKey, UOMFormula) VALUES (@p0, 'X'), (@p1, 'X'); INSERT INTO UOMMaster (UOMDescription, UOMKey) VALUES (@p0, @p0);" +
            " INSERT INTO PItem (ItemId, Item, ReportingUOMId) VALUES (@p2, @p0, @p0)", used, other, item);
        var id = Convert.ToString(Sql("SELECT ID FROM UOMKey WHERE UOMKey = @p0", used));
        using var browser = await FromTheMenu();
        await browser.Open("UOMKeyDetails.aspx?id=" + id);
        // The other key's page is requested in the same session, as a second popup would be. The
        // Delete that follows still refuses, because the first page's key is in use.
        await browser.Download("UOMKeyDetails.aspx?id=" + Sql("SELECT ID FROM UOMKey WHERE UOMKey = @p0", other));
        Assert.Contains("as it is referenced by another table.", await browser.Post("btnDelete"));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM UOMKey WHERE ID = @p0", id)));
    }
}
