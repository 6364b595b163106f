using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 147: EditTracker, the form that 115's Tracking Details (Reports, 9422) opens from a row's Edit link: the row's
// columns (TrackerColumns) to change, and its attachments (a file column, SupportingDocuments) to upload and download.
// No page in the build sets up trackers: the tests write the tracker, its table and the admin's rights on it as the
// tracker setup would.
public class Part147Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    // Tracking Details on a new tracker with one row, its Edit link clicked: the EditTracker popup it opens.
    static async Task<(Browser Browser, int Tracker)> EditFromTrackingDetails()
    {
        var id = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, Sequence, EditSequence) VALUES (@p0, 'Name', 'varchar(100)', 1, 2, 2), (@p0, 'DueDate', 'datetime', 0, 3, 3);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, DataValues, IsSearch, Sequence, EditSequence) VALUES (@p0, 'SupportingDocuments', 'varchar(500)', '{[],[],[],[7],[],[]}', 0, 4, 4);" +
            "INSERT INTO TrackerAccessRights (UserId, TrackerId, IsAdd, IsEdit, IsComment, IsDelete) VALUES ('000000000000001', @p0, 1, 1, 0, 0)", id, "147 Tracker " + id);
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), DueDate datetime, SupportingDocuments varchar(500), LastEditDate datetime, IsDelete bit);" +
            $"INSERT INTO Tracker_{id} (ID, Name, DueDate, LastEditDate) VALUES (1, 'Alpha', '2026-01-15', GETDATE())");
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        await browser.Post("Btn-9422.000");
        await browser.Open("TrackingDetails.aspx");
        await browser.Post("btnGo", ("ddlTrackerId", id.ToString()));
        var edit = Regex.Match(browser.Html, @"__doPostBack\(&#39;([^&]*lnkEdit)&#39;").Groups[1].Value;
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", edit));
        var popup = Regex.Match(page, @"EditTracker\('(EditTracker\.aspx\?TrackerIdId=1)'\)").Groups[1].Value;
        Assert.NotEqual("", popup);
        await browser.Open(popup);
        return (browser, id);
    }

    [Fact]
    public async Task EditTrackerSavesTheRowAndItsAttachmentThatItThenDownloads()
    {
        var (browser, id) = await EditFromTrackingDetails();
        using var _ = browser;
        Assert.Matches("value=\"Alpha\"[^>]*name=\"txtName\"", browser.Html);
        var content = Encoding.UTF8.GetBytes("Cooler invoice " + id);
        // The file chosen; the page's script puts its name in hdnFiles, as a browser runs it.
        var page = await browser.PostFilesWithValues("btnSave", new[] { ("txtName", "Alpha Cooler"), ("hdnFiles", "invoice.txt") },
            ("fileSupportingDocuments", "invoice.txt", content));
        Assert.Contains("self.window.close()", page);
        Assert.Equal("Alpha Cooler", Run($"SELECT Name FROM Tracker_{id} WHERE ID = 1"));
        Assert.Contains("invoice.txt", (string)Run($"SELECT SupportingDocuments FROM Tracker_{id} WHERE ID = 1"));
        // Opened again, the form lists the attachment; its link downloads it.
        page = await browser.Open("EditTracker.aspx?TrackerIdId=1");
        var link = Regex.Match(page, @"__doPostBack\(&#39;(linkbtnDownload\d+)&#39;,&#39;&#39;\)"">invoice.txt<").Groups[1].Value;
        Assert.NotEqual("", link);
        Assert.Equal(content, await browser.PostForFile("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        // Its delete link, then Save with another file in its place: only the new one is listed.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link.Replace("linkbtnDownload", "linkButtonDelete")));
        await browser.PostFilesWithValues("btnSave", new[] { ("hdnFiles", "receipt.txt") }, ("fileSupportingDocuments", "receipt.txt", content));
        page = await browser.Open("EditTracker.aspx?TrackerIdId=1");
        Assert.Contains(">receipt.txt<", page);
        Assert.DoesNotContain(">invoice.txt<", page);
        // Another file beside it, then Save with no upload: both stay listed.
        await browser.PostFilesWithValues("btnSave", new[] { ("hdnFiles", "memo.txt") }, ("fileSupportingDocuments", "memo.txt", content));
        await browser.Open("EditTracker.aspx?TrackerIdId=1");
        await browser.Post("btnSave");
        page = await browser.Open("EditTracker.aspx?TrackerIdId=1");
        Assert.Contains(">receipt.txt<", page);
        Assert.Contains(">memo.txt<", page);
    }

    // A date that is no date is refused with the page's message, and the row stays as it was.
    [Fact]
    public async Task EditTrackerRefusesADateThatIsNoDate()
    {
        var (browser, id) = await EditFromTrackingDetails();
        using var _ = browser;
        var page = await browser.Post("btnSave", ("txtName", "Beta"), ("txtDueDate", "next week"));
        Assert.Contains("Error while Updating,Please check log.", page);
        Assert.Equal("Alpha", Run($"SELECT Name FROM Tracker_{id} WHERE ID = 1"));
    }

    // A lookup list column stores the ids of its choices: the row's stored choice is shown chosen, not lost on a save.
    [Fact]
    public async Task EditTrackerShowsALookupListsStoredChoice()
    {
        var (browser, id) = await EditFromTrackingDetails();
        using var _ = browser;
        // A SubGroupMaster id as the program makes them (15 digits): pages number new rows max(Id) + 1.
        var region = id.ToString().PadLeft(15, '0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p3, @p1, 'North');" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, DataValues, IsSearch, Sequence, EditSequence) VALUES (@p0, 'Region', 'varchar(100)', @p2, 0, 5, 5)",
            id.ToString(), "T147" + id, "{[SubGroupMaster.Id],[SubGroupMaster.Name],[where GroupId='T147" + id + "'],[2],[],[]}", region);
        Run($"ALTER TABLE Tracker_{id} ADD Region varchar(100); UPDATE Tracker_{id} SET Region = '{region}'");
        Assert.Contains($"<option selected=\"selected\" value=\"{region}\">North</option>", await browser.Open("EditTracker.aspx?TrackerIdId=1"));
    }
}
