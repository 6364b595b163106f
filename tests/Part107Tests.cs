using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 107: Comments, the popup that 115's Tracking Details (Reports, 9422; the fuller copy of 042's) opens from each row's ID: the comments on
// that row, newest first. No page in the build sets up trackers or takes comments (TrackingPopup is not in yet), so the
// test writes the tracker, its table and its comments table as the tracker setup would.
public class Part107Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> TrackingDetails()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('TrackingDetails.aspx')", await browser.Post("Btn-9422.000"));
        await browser.Open("TrackingDetails.aspx");
        return browser;
    }

    [Fact]
    public async Task CommentsShowsTheRowsCommentsNewestFirst()
    {
        var id = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1); INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, Sequence) VALUES (@p0, 'Name', 'varchar(100)', 1, 1)", id, "107 Tracker " + id);
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), LastEditDate datetime, IsDelete bit);" +
            $"INSERT INTO Tracker_{id} (ID, Name, LastEditDate) VALUES (1, 'Alpha {id}', GETDATE()), (2, 'Beta {id}', GETDATE());" +
            $"CREATE TABLE TrackerDetails_{id} (ID int, TrackerId int, TrackerID_ID int, Comments varchar(max), UserId varchar(15), EntryDateTime datetime);" +
            $"INSERT INTO TrackerDetails_{id} VALUES (1, {id}, 1, 'Cooler asked for', '000000000000001', '2026-01-15 10:30:00'), (2, {id}, 1, 'Cooler sent', '000000000000001', '2026-01-20 09:05:07')");
        using var browser = await TrackingDetails();
        var page = await browser.Post("btnGo", ("ddlTrackerId", id.ToString()));
        Assert.Contains("javascript:ShowComments(&#39;Comments.aspx?TrackerIdId=1&#39;);", page.Replace("'", "&#39;"));
        page = await browser.Open("Comments.aspx?TrackerIdId=1");
        Assert.Matches(@"\[20-Jan-2026 09:05:07  Administrator\]  Cooler sent</td>[\s\S]*\[15-Jan-2026 10:30:00  Administrator\]  Cooler asked for</td>", page);
        // A row without comments says so.
        Assert.Contains("Sorry no data found.!", await browser.Open("Comments.aspx?TrackerIdId=2"));
    }

    // Opened before a tracker is chosen (no tracker in the session), it shows nothing.
    [Fact]
    public async Task CommentsWithoutATrackerAreRefused()
    {
        using var browser = await TrackingDetails();
        var page = await browser.Open("Comments.aspx?TrackerIdId=1");
        Assert.Contains("Sorry invalid data.!", page);
        Assert.DoesNotContain("<td>[", page);
    }
}
