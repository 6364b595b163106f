/*
 * Drives master, administration and import screens through a logged-in Browser session, then reads
 * the database back through Sql to check what they saved. Each test seeds its own rows under
 * random ids and a random tag. It then opens the screen by its menu numbers, posts the form as a
 * user would, and asserts on the returned HTML, a downloaded file or a table row. The finally
 * blocks delete the seeded rows and reset the settings touched, so they run even when an assert
 * fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 321, the sequences, settings and the WOD target: Area Level Listing and Price List Sequence (Masters 5070, 5081:
// a level or price list moved down and the list's order saved as their sequence), Reporting Cut Off Date
// (Administration 5085: the cut off settings, put back afterwards) and WOD Target (Imports 5087: the TSMs' brand target
// template for a fiscal year, filled in and imported), each opened from the menu, on rows the tests make.
public class Part321bTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Takes a number from 1000000 up to int.MaxValue and left-pads it with zeros to 15 characters,
    /// e.g. 1234567 becomes "000000001234567", for the tables that take a 15-character id.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Appends seven random digits, e.g. "321L" gives "321L4821937"; names built from the tag let
    /// assertions pick out this test's rows among any others on the page.
    /// </summary>
    static string Tag(string part) => part + Random.Shared.Next(1000000, 9999999);

    [Fact]
    public async Task AreaLevelListingSavesTheLevelMovedDown()
    {
        // Two consecutive nine-digit level ids, with the second being the first plus one.
        string tag = Tag("321L"), first = Random.Shared.Next(100000000, 999999999).ToString(), second = (long.Parse(first) + 1).ToString();
        // Zone gets 950000001 and Beat 950000002, so in the list Zone sits directly above Beat.
        Sql("INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, 950000001), (@p2, @p3, 950000002)", first, tag + " Zone", second, tag + " Beat");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5070.000", "AreaLevelListing.aspx");
            // Selects Zone in lbAreaLevel and moves it one row down; btAdd then saves the list's
            // order as it stands.
            await browser.Post("btnRowDown", ("lbAreaLevel", first));
            await browser.Post("btAdd");
            int Seq(string id) => Convert.ToInt32(Sql("SELECT SeqNo FROM AreaLevelSequence WHERE LevelId = @p0", id));
            // After the save Zone must be one place below Beat, e.g. Beat 7 and Zone 8.
            Assert.Equal(Seq(second) + 1, Seq(first));
            // A Zone number under 950000000 shows the save wrote numbers from the list's positions
            // instead of keeping the inserted ones.
            Assert.True(Seq(first) < 950000000);
        }
        finally
        {
            Sql("DELETE FROM AreaLevelSequence WHERE LevelId IN (@p0, @p1)", first, second);
            // Runs after the test's own two levels are deleted, and also when an assert above has
            // failed.
            AreaLevels.Restore();
        }
    }

    [Fact]
    public async Task AreaLevelListingRefusesAPlaceBeyondTheLevels()
    {
        using var browser = await Browser.AdminOnScreen("10.000", "5070.000", "AreaLevelListing.aspx");
        // Both requests ask for a place outside the list: 999999 lies far above the number of
        // levels, and 0 lies before the first place; each must give this same refusal.
        Assert.Contains("Display order should not greater than the number of Area level Sequences",
            await browser.Open("AreaLevelListing.aspx?oldDispOrder=1&newDispOrder=999999&levelId=0000000002"));
        Assert.Contains("Display order should not greater than the number of Area level Sequences",
            await browser.Open("AreaLevelListing.aspx?oldDispOrder=1&newDispOrder=0&levelId=0000000002"));
    }

    // The details popup sends a level moved down back to the list, which shows it at the place given.
    [Fact]
    public async Task AreaLevelListingShowsTheLevelAtThePlaceTheDetailsGaveIt()
    {
        string tag = Tag("321V"), first = Random.Shared.Next(100000000, 999999999).ToString(), second = (long.Parse(first) + 1).ToString();
        Sql("INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, 950000001), (@p2, @p3, 950000002)", first, tag + " Zone", second, tag + " Beat");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5070.000", "AreaLevelListing.aspx");
            // Counts every <option> on the page as the number of levels, so with the two new
            // levels last, Zone is at last - 1 and Beat at last; e.g. with 12 options the URL
            // moves Zone from 11 to 12.
            int last = Regex.Matches(browser.Html, "<option").Count;
            var page = await browser.Open($"AreaLevelListing.aspx?Reload=100&oldDispOrder={last - 1}&newDispOrder={last}&levelId={first}");
            // The Beat option must come immediately before the Zone option, and Zone must be
            // labelled with its new place, as in "321V4821937 Zone (12)".
            Assert.Matches(tag + " Beat \\([^)]*\\)</option>\\s*<option[^>]*>" + tag + " Zone \\(" + last + "\\)</option>", page);
        }
        finally
        {
            Sql("DELETE FROM AreaLevelSequence WHERE LevelId IN (@p0, @p1)", first, second);
        }
    }

    [Fact]
    public async Task PriceListSequenceSavesThePriceListMovedDown()
    {
        string tag = Tag("321P");
        int first = Random.Shared.Next(100000000, 999999999), second = first + 1;
        // Bar gets 950000001 and Shop 950000002, so Bar lists directly above Shop before the move.
        Sql("INSERT INTO PriceListMaster (ID, PriceListDescription, Sequence) VALUES (@p0, @p1, 950000001), (@p2, @p3, 950000002)", first, tag + " Bar", second, tag + " Shop");
        // A price list that other tests wrote without a sequence lists as a blank line, which the save can't take apart;
        // the save numbers every price list anyway.
        Sql("UPDATE PriceListMaster SET Sequence = 0 WHERE Sequence IS NULL");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5081.000", "PriceListSequence.aspx");
            await browser.Post("btnRowDown", ("lbPriceListSequence", first.ToString()));
            var page = await browser.Post("btAdd");
            int Seq(int id) => Convert.ToInt32(Sql("SELECT Sequence FROM PriceListMaster WHERE ID = @p0", id));
            // After the save Bar's sequence must be Shop's plus one.
            Assert.Equal(Seq(second) + 1, Seq(first));
            // The page returned by the save must list Bar with that number in brackets, e.g.
            // "321P4821937 Bar (8)".
            Assert.Contains(tag + " Bar (" + Seq(first) + ")", page);
        }
        finally
        {
            Sql("DELETE FROM PriceListMaster WHERE ID IN (@p0, @p1)", first, second);
        }
    }

    [Fact]
    public async Task ReportingCutOffDateSavesOneDayForAllDistributors()
    {
        try
        {
            using var browser = await Browser.AdminOnScreen("60.000", "5085.000", "ReportingCutOffDate.aspx");
            // Naming a radio button in __EVENTTARGET raises its WebForms change event; each later
            // post repeats the buttons already chosen, so the server sees cut off applied, then
            // global, then for all distributors.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbtYes"), ("Apply", "rbtYes"));
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbtYesGlobalcutoff"), ("Apply", "rbtYes"), ("Global", "rbtYesGlobalcutoff"));
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbtYesAllDealers"), ("Apply", "rbtYes"), ("Global", "rbtYesGlobalcutoff"), ("AllDealers", "rbtYesAllDealers"));
            // The day-of-month box is checked for only after all three choices are made.
            Assert.Contains("name=\"txtDayOfMonth\"", page);
            // An empty day is refused with a message, and the next post with 25 must then save.
            Assert.Contains("Day of month not given", await browser.Post("btnUpdate", ("Apply", "rbtYes"), ("Global", "rbtYesGlobalcutoff"), ("AllDealers", "rbtYesAllDealers"), ("txtDayOfMonth", "")));
            await browser.Post("btnUpdate", ("Apply", "rbtYes"), ("Global", "rbtYesGlobalcutoff"), ("AllDealers", "rbtYesAllDealers"), ("txtDayOfMonth", "25"));
            // Settings keeps each value in Name under its Id, so the save shows as "True" and
            // "25", and a fresh open of the screen shows 25 in the box.
            Assert.Equal("True", Sql("SELECT Name FROM Settings WHERE Id = 'ApplyReportingCutOff'"));
            Assert.Equal("25", Sql("SELECT Name FROM Settings WHERE Id = 'REPORTINGCUTOFFDATE'"));
            Assert.Matches("<input(?=[^>]*name=\"txtDayOfMonth\")[^>]*value=\"25\"", await browser.Open("ReportingCutOffDate.aspx"));
        }
        finally
        {
            // Sets REPORTINGCUTOFFDATE to an empty string and the other three ids to 'False',
            // whatever they held before the test.
            Sql("UPDATE Settings SET Name = CASE Id WHEN 'REPORTINGCUTOFFDATE' THEN '' ELSE 'False' END" +
                " WHERE Id IN ('ApplyReportingCutOff', 'GLOBALREPORTINGCUTOFFDAY', 'REPORTINGCUTOFFDATE', 'AutoImposeReportingCutOffDate')");
        }
    }

    [Fact]
    public async Task WodTargetImportsTheFilledTemplate()
    {
        string tag = Tag("321W"), tsm = Id15(), item = Id15();
        // The user gets Type 2 and a TSMHIERARCHY row, and the item carries the tagged name as
        // both Item and Brand with TSMRelevance 1; these are the rows the template is expected to
        // list.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0);" +
            " INSERT INTO PItem (ItemId, Item, Brand, TSMRelevance) VALUES (@p2, @p3, @p3, 1)", tsm, tag + " TSM", item, tag + " Brand");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "5087.000", "WODTarget.aspx");
            // Takes the first option shaped like "2025-2026" as the fiscal year; the next post
            // raises ddlFY's change event before the template is asked for.
            var fy = Regex.Match(browser.Html, "<option value=\"(\\d{4}-\\d{4})\"").Groups[1].Value;
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlFY"), ("ddlFY", fy));
            // Carriage returns are dropped before splitting, so each line compares whole;
            // Assert.Contains on the array needs one line to equal ",Fiscal Year : ," plus the
            // year exactly.
            var template = Encoding.UTF8.GetString(await browser.PostForFile("btnGenerate", ("ddlFY", fy))).Replace("\r", "").Split('\n');
            Assert.Contains(",Fiscal Year : ," + fy, template);
            var header = template.First(l => l.StartsWith("Id,TSMName,"));
            Assert.Contains("," + tag + " Brand", header);
            // In the TSM's line the field at index 2, the first after Id and TSMName, becomes 150;
            // every other line is sent back unchanged and rejoined with CRLF.
            var filled = template.Select(l => l.StartsWith(tsm + ",") ? string.Join(",", l.Split(',').Select((v, i) => i == 2 ? "150" : v)) : l);
            var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "wod.csv", Encoding.UTF8.GetBytes(string.Join("\r\n", filled))));
            Assert.Contains("File Imported Sucessfully", page);
            Assert.Equal(150m, Convert.ToDecimal(Sql("SELECT Target FROM TSMWODTarget WHERE TSMId = @p0", tsm)));
            // A year target: for fy "2025-2026", Substring(0, 4) is "2025" and Substring(5) is
            // "2026", so the row must read "Y|2025-04-01|2026-03-31".
            Assert.Equal("Y|" + fy.Substring(0, 4) + "-04-01|" + fy.Substring(5) + "-03-31", Sql("SELECT MonthYearType + '|' + CONVERT(varchar(10), FromDate, 120) + '|' + CONVERT(varchar(10), ToDate, 120) FROM TSMWODTarget WHERE TSMId = @p0", tsm));
        }
        finally
        {
            // Deletes the target and hierarchy rows before the user they point at.
            Sql("DELETE FROM TSMWODTarget WHERE TSMId = @p0; DELETE FROM TSMHIERARCHY WHERE TSMId = @p0; DELETE FROM PItem WHERE ItemId = @p1; DELETE FROM UserMaster WHERE Id = @p0", tsm, item);
        }
    }

    // Fifteen relevant brands of long names: their columns run past 1000 characters, and each is in the template.
    [Fact]
    public async Task WodTargetTemplateHasEveryRelevantBrand()
    {
        string tag = Tag("321V");
        // Each name is the tag, " Premium Reserve Blended Whisky ", the number and " Limited
        // Edition of the Year". That makes 72 characters for brands 1 to 9 and 73 for 10 to 15,
        // about 1100 with the commas.
        var brands = Enumerable.Range(1, 15).Select(i => tag + " Premium Reserve Blended Whisky " + i + " Limited Edition of the Year").ToArray();
        foreach (var brand in brands)
            Sql("INSERT INTO PItem (ItemId, Item, Brand, TSMRelevance) VALUES (@p0, @p1, @p1, 1)", Id15(), brand);
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "5087.000", "WODTarget.aspx");
            var fy = Regex.Match(browser.Html, "<option value=\"(\\d{4}-\\d{4})\"").Groups[1].Value;
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlFY"), ("ddlFY", fy));
            var template = Encoding.UTF8.GetString(await browser.PostForFile("btnGenerate", ("ddlFY", fy))).Replace("\r", "").Split('\n');
            // FirstOrDefault with "" lets a missing header fail each brand's check by name instead
            // of throwing.
            var header = template.FirstOrDefault(l => l.StartsWith("Id,TSMName,")) ?? "";
            Assert.All(brands, brand => Assert.Contains("," + brand, header));
        }
        finally
        {
            // The pattern is the tag plus " %", which matches all fifteen brand names.
            Sql("DELETE FROM PItem WHERE Brand LIKE @p0", tag + " %");
        }
    }

    [Fact]
    public async Task WodTargetAsksForTheYearOrMonth()
    {
        using var browser = await Browser.AdminOnScreen("30.000", "5087.000", "WODTarget.aspx");
        // With no fiscal year posted, the generate button answers with this prompt.
        Assert.Contains("Please select Fiscal Year or Month.", await browser.Post("btnGenerate"));
    }
}
