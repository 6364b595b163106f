using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 115: pridaTia.TrackingDetails, the fuller copy of 042's Tracking Details (Reports, 9422; Part042dTests searches
// a tracker's rows). Its Export writes the rows found into an Excel sheet (HTML) that the page opens. No page in the
// build sets up trackers: the tests write the tracker and its table as the tracker setup would.
public class Part115Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<(Browser Browser, string Tracker)> TrackerOnPage(string rows)
    {
        var id = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, Sequence) VALUES (@p0, 'Name', 'varchar(100)', 1, 1), (@p0, 'City', 'varchar(100)', 0, 2)", id, "115 Tracker " + id);
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), City varchar(100), LastEditDate datetime, IsDelete bit);" + rows.Replace("{id}", id.ToString()));
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('TrackingDetails.aspx')", await browser.Post("Btn-9422.000"));
        await browser.Open("TrackingDetails.aspx");
        return (browser, id.ToString());
    }

    [Fact]
    public async Task TrackingDetailsExportsTheRowsFoundToTheSheetItOpens()
    {
        var (browser, id) = await TrackerOnPage("INSERT INTO Tracker_{id} (ID, Name, City, LastEditDate) VALUES (1, 'Alpha {id}', 'Pune', GETDATE()), (2, 'Beta {id}', 'Goa', GETDATE())");
        using var _ = browser;
        await browser.Post("btnGo", ("ddlTrackerId", id));
        var page = await browser.Post("Export");
        var link = Regex.Match(page, @"window\.open\('([^']*_Tracker_[^']*\.xls)'").Groups[1].Value;
        Assert.NotEqual("", link);
        var sheet = Encoding.UTF8.GetString(await browser.Download(Uri.EscapeDataString(link)));
        Assert.Contains("Tracker: 115 Tracker " + id + " as on ", sheet);
        Assert.Matches("<td[^>]*>1</td><td[^>]*>Alpha " + id + "</td><td[^>]*>Pune</td>", sheet);
        Assert.Matches("<td[^>]*>2</td><td[^>]*>Beta " + id + "</td><td[^>]*>Goa</td>", sheet);
    }

    [Fact]
    public async Task TrackingDetailsOfATrackerWithoutRowsSaysSo()
    {
        var (browser, id) = await TrackerOnPage("");
        using var _ = browser;
        var page = await browser.Post("btnGo", ("ddlTrackerId", id));
        Assert.Contains("Sorry no result found.", page);
        Assert.DoesNotContain("Export", Regex.Match(page, "<input[^>]*name=\"Export\"[^>]*>").Value);
    }
}
