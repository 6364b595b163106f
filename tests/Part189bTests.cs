using System;
using System.Threading.Tasks;
using Xunit;

// Part 189, second half: Sales Dump Analysis (Reports, 4060): the rows, columns and filters of a sales analysis on the
// sales dump, with the date the dump was last refreshed. TrackingPopup, the comment popup that 115's Tracking Details (Reports, 9422) opens from a
// tracker's hyperlink column when the user may comment: the row's popup columns, and the comment saved to the tracker's
// comments table (TrackerDetails_<id>) and to the row's LastComment and AllComments. No page in the build sets up
// trackers: the test writes the tracker, its table and its comments table as the tracker setup would.
public class Part189bTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task TrackingPopupSavesTheCommentOnTheRow()
    {
        var id = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO Tracker (ID, TrackerName) VALUES (@p0, @p1);" +
            "INSERT INTO TrackerColumns (TrackerID, ColumnName, DataType, IsSearch, IsHyperLink, Sequence, ShowOnCommentPopup) VALUES (@p0, 'Name', 'varchar(100)', 1, 1, 1, 1), (@p0, 'City', 'varchar(100)', 0, 0, 2, 1);" +
            "INSERT INTO TrackerAccessRights (UserId, TrackerId, IsComment) VALUES ('000000000000001', @p0, 1)", id, "189 Tracker " + id);
        Run($"CREATE TABLE Tracker_{id} (ID int, Name varchar(100), City varchar(100), LastComment varchar(max), AllComments varchar(max), LastEditDate datetime, IsDelete bit);" +
            $"INSERT INTO Tracker_{id} (ID, Name, City, AllComments, LastEditDate) VALUES (1, 'Alpha {id}', 'Pune', '[earlier]', GETDATE());" +
            $"CREATE TABLE TrackerDetails_{id} (ID int, TrackerId int, TrackerID_ID int, Comments varchar(max), UserId varchar(15), EntryDateTime datetime)");
        using var browser = await Browser.AdminOnScreen("35.000", "9422.000", "TrackingDetails.aspx");
        var page = await browser.Post("btnGo", ("ddlTrackerId", id.ToString()));
        Assert.Contains("javascript:EnterComments('TrackingPopup.aspx?TrackerIdId=1');", page.Replace("&#39;", "'"));
        page = await browser.Open("TrackingPopup.aspx?TrackerIdId=1");
        Assert.Contains(">Alpha " + id + "</span>", page);
        Assert.Contains(">Pune</span>", page);
        await browser.Post("btnSave", ("txtRemark", "Cooler asked for"));
        Assert.Equal("Cooler asked for", Run($"SELECT Comments FROM TrackerDetails_{id} WHERE TrackerID_ID = 1 AND UserId = '000000000000001'"));
        Assert.Matches(@"^\[\d\d-\w\w\w-\d{4} \d\d:\d\d:\d\d Administrator\] Cooler asked for$", (string)Run($"SELECT LastComment FROM Tracker_{id} WHERE ID = 1"));
        Assert.Matches(@"^\[[^\]]* Administrator\] Cooler asked for \[earlier\]$", (string)Run($"SELECT AllComments FROM Tracker_{id} WHERE ID = 1"));
    }

    // Opened without a row (or before a tracker is chosen), it says there is nothing to show.
    [Fact]
    public async Task TrackingPopupWithoutARowSaysSo()
    {
        using var browser = await Browser.AdminOnMenu();
        Assert.Contains("Sorry data not available!", await browser.Open("TrackingPopup.aspx?TrackerIdId=1"));
    }

    [Fact]
    public async Task SalesDumpAnalysisShowsWhenTheDumpWasLastRefreshed()
    {
        Run("DELETE FROM SALESDUMP; INSERT INTO SALESDUMP (LastUpdateDate) VALUES ('2026-03-05 10:30:00')");
        using var browser = await Browser.AdminOnScreen("35.000", "4060.000", "SalesDumpAnalysis.aspx");
        Assert.Contains("value=\"05-Mar-2026\"", System.Text.RegularExpressions.Regex.Match(browser.Html, "<input[^>]*name=\"txtReportDate\"[^>]*>").Value);
    }

    // The filters: a criterion's values come from prSalesanalysisLoad's lookups, and the one chosen joins the report's
    // criteria; Add Criteria with no value chosen adds nothing.
    [Fact]
    public async Task SalesDumpAnalysisAddsTheChosenRowAndCriterion()
    {
        var group = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');  // pages take SubGroupMaster ids as numbers
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'CUSTOMERGROUP', @p1)", group, "Group " + group);
        using var browser = await Browser.AdminOnScreen("35.000", "4060.000", "SalesDumpAnalysis.aspx");
        await browser.Post("btnAddCriteria");
        Assert.DoesNotContain("Select Value</option>", Criteria(browser.Html));
        var page = await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        Assert.Matches("<select name=\"lstRows\"[^>]*>\\s*<option value=\"ITEM\">Item</option>", page);
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "CUSTOMERGROUP"));
        Assert.Contains("<option value=\"" + group + "\">Group " + group + "</option>", page);
        page = await browser.Post("btnAddCriteria", ("ddlCriteria", "CUSTOMERGROUP"), ("ddlValue", group));
        Assert.Contains(">Customer Group:  Group " + group + "</option>", Criteria(page));
    }

    // A date column taken back from the report's columns returns to the column list, beside the others.
    [Fact]
    public async Task SalesDumpAnalysisTakesAColumnBack()
    {
        var id = "D189" + Random.Shared.Next(1000000, int.MaxValue);
        Run("INSERT INTO ReportControlMaster (ControlName, ControlId, IsDateControl) VALUES (@p0, @p1, 1), (@p2, @p3, 1)", "Month " + id, id, "Week " + id, "W" + id);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4060.000", "SalesDumpAnalysis.aspx");
            await browser.Post("btnAddCol", ("lstColumnGroup", id));
            var list = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnRemoveCol", ("lstColumns", id)), "<select name=\"lstColumnGroup\"[\\s\\S]*?</select>").Value;
            Assert.Contains($"<option value=\"{id}\">Month {id}</option>", list);
            Assert.Contains($"<option value=\"W{id}\">Week {id}</option>", list);
        }
        finally
        {
            Run("DELETE FROM ReportControlMaster WHERE ControlId IN (@p0, @p1)", id, "W" + id);
        }
    }

    static string Criteria(string page) => System.Text.RegularExpressions.Regex.Match(page, "<select name=\"lstCriteria\"[\\s\\S]*?</select>").Value;
}
