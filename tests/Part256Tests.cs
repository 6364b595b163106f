/*
 * Opens the unit details screen from the menu in its add mode, then edits, adds or deletes a unit,
 * or is refused, and checks the result in UOMMaster. Edited and deleted units are inserted first
 * with random ids from 2,000,000 to 2,999,999. Each test that writes a unit deletes it again in
 * finally, by id or, for an added one, by description.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 256: UOM Details (pridaTia.UOMDetails, Masters 4271): the menu opens it in its add mode; ?id= edits or deletes a unit
// (not one that an item, PItem's ReportingUOMId, is reported in). No
// built page opens it on a unit, so the test writes its own to the database stand-in, and takes it out again: other
// screens read the units in Id order.
public class Part256Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// The menu address carries an empty id; the edit and delete tests then open the same page
    /// again with their own unit's id.
    /// </summary>
    static async Task<Browser> FromTheMenu() => await Browser.AdminOnScreen("10.000", "4271.000", "UOMDetails.aspx?id=");

    [Fact]
    public async Task UOMDetailsSavesTheEditedUnit()
    {
        var id = Random.Shared.Next(2000000, 3000000);
        Run("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (@p0, @p1, 0, 'PITEM.BPC2')", id, "256 Case " + id);
        try
        {
            using var browser = await FromTheMenu();
            var page = await browser.Open("UOMDetails.aspx?id=" + id);
            Assert.Contains("value=\"256 Case " + id + "\"", page);
            // The level shown is one less than the unit's id: unit 2000005 shows UOM Level
            // 2000004.
            Assert.Contains("UOM Level " + (id - 1), page);
            // Checking chkIsQuantity turns IsQuantity from the inserted 0 to 1.
            page = await browser.Post("btnUpdate", ("txtUOMDesc", "256 Box " + id), ("chkIsQuantity", "on"), ("txtConvFormula", "BPC*2"));
            Assert.Contains("self.window.close();", page);
            // ConvToBase keeps the inserted PITEM.BPC2, while description, quantity flag and
            // formula take the posted values.
            Assert.Equal("256 Box " + id + "|True|BPC*2|PITEM.BPC2",
                Run("SELECT UOMDescription + '|' + CASE WHEN IsQuantity = 1 THEN 'True' ELSE 'False' END + '|' + ConversionFormula + '|' + ConvToBase FROM UOMMaster WHERE Id = @p0", id));
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id = @p0", id);
        }
    }

    [Fact]
    public async Task UOMDetailsAddsTheNextLevel()
    {
        var desc = "256 Pack " + Random.Shared.Next(100000, 1000000);
        try
        {
            using var browser = await FromTheMenu();
            Assert.Contains("UOM Level ", browser.Html);
            // The page proposes the new unit's ConvToBase in the txtConvToBase element, and the
            // regex reads it so the saved row can be compared with it.
            var convToBase = Regex.Match(browser.Html, "id=\"txtConvToBase\">([^<]*)<").Groups[1].Value;
            Assert.StartsWith("PITEM.BPC", convToBase);
            var page = await browser.Post("btnUpdate", ("txtUOMDesc", desc), ("chkIsQuantity", "on"), ("txtConvFormula", "BPC*3"));
            Assert.Contains("self.window.close();", page);
            // Formula and UOMKey are expected to stay NULL, which ISNULL shows as '-'.
            Assert.Equal(convToBase + "|-|-|True|BPC*3",
                Run("SELECT ConvToBase + '|' + ISNULL(Formula, '-') + '|' + ISNULL(UOMKey, '-') + '|' + CASE WHEN IsQuantity = 1 THEN 'True' ELSE 'False' END + '|' + ConversionFormula FROM UOMMaster WHERE UOMDescription = @p0", desc));
        }
        finally
        {
            // The added unit's id is assigned by the page, so it is deleted by its random
            // description.
            Run("DELETE FROM UOMMaster WHERE UOMDescription = @p0", desc);
        }
    }

    [Fact]
    public async Task UOMDetailsDeletesAUnitNoItemIsReportedIn()
    {
        var id = Random.Shared.Next(2000000, 3000000);
        var item = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (@p0, @p1, 0, 'PITEM.BPC2')", id, "256 Crate " + id);
        // ReportingUOMId is given the unit id as text, which makes this item reported in the unit.
        Run("INSERT INTO PItem (ItemId, Item, ReportingUOMId) VALUES (@p0, @p1, @p2)", item, "256 Item " + id, id.ToString());
        try
        {
            using var browser = await FromTheMenu();
            await browser.Open("UOMDetails.aspx?id=" + id);
            // While the item points at the unit the delete is refused and the row stays; once the
            // item is removed, the same button deletes it.
            Assert.Contains("as it is referenced by another table.", await browser.Post("btnDelete"));
            Assert.Equal(1L, Convert.ToInt64(Run("SELECT COUNT(*) FROM UOMMaster WHERE Id = @p0", id)));
            Run("DELETE FROM PItem WHERE ItemId = @p0", item);
            Assert.Contains("self.window.close();", await browser.Post("btnDelete"));
            Assert.Equal(0L, Convert.ToInt64(Run("SELECT COUNT(*) FROM UOMMaster WHERE Id = @p0", id)));
        }
        finally
        {
            // On the passing path both deletes find nothing; they clean up when an assert stopped
            // the test early.
            Run("DELETE FROM PItem WHERE ItemId = @p0", item);
            Run("DELETE FROM UOMMaster WHERE Id = @p0", id);
        }
    }

    [Fact]
    public async Task UOMDetailsWithoutADescriptionIsRefused()
    {
        using var browser = await FromTheMenu();
        // An empty description is refused and the popup stays open.
        var page = await browser.Post("btnUpdate", ("txtUOMDesc", ""));
        Assert.Contains("Please Enter Description.", page);
        Assert.DoesNotContain("self.window.close();", page);
    }
}
