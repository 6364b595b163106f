/*
 * Tests the popup for adding, changing or deleting a distributor's reporting cut-off date, reached
 * through the master page's Add or Change link. Distributor seeds a distributor in the admin's
 * area, with or without a date. Open walks the menu and checks that the master's link points at
 * the popup before opening it. Each test then posts a button and reads ReportingCutOffDate and
 * ReportingCutOffDateHistory directly.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 066: AddReportingCutOffDate, the popup that 065's ReportingCutOffDateMaster opens to add a distributor's
// reporting cut-off date (DistributorId= empty) or to change or delete one (DistributorId=<id>). No page in the
// build makes distributors or areas, so the test writes its own to the database stand-in.
public class Part066Tests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// Returns the first column of the query; the tests expect null when no row matches.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // A distributor in an area of the admin's, with the cut-off date given (none when null).
    static string Distributor(string cutOff = null)
    {
        // The same 15-character id serves as both the area id and the distributor id in the insert
        // below.
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@Id, @Id); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@User, @Id);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@Id, @Name, @Id)", ("@Id", id), ("@User", Admin), ("@Name", "066 Dist " + id));
        // Only when a date is given is a current cut-off row written, which is what the change,
        // refusal and delete tests need.
        if (cutOff != null)
            Run("INSERT INTO ReportingCutOffDate (DistributorId, CutOffDate, UserId, InsertedDate) VALUES (@Id, @Date, @User, getdate())", ("@Id", id), ("@Date", cutOff), ("@User", Admin));
        return id;
    }

    static async Task<Browser> Open(string distributorId)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        await browser.Post("Btn-1650.000");
        // The master's Add link, or the Change link of the row its search finds, opens the popup.
        var master = await browser.Open("reportingcutoffdatemaster.aspx");
        // A change needs the distributor's row on the master, so the master is searched by the
        // seeded name first.
        if (distributorId != "")
            master = await browser.Post("btnSearch", ("txtName", "066 Dist " + distributorId));
        // With an empty id, the trailing quote pins the match to the Add link's closing quote, so
        // a Change link with an id after the = cannot satisfy it.
        Assert.Contains("AddReportingCutOffDate.aspx?DistributorId=" + distributorId + (distributorId == "" ? "'" : ""), master);
        await browser.Open("AddReportingCutOffDate.aspx?DistributorId=" + distributorId);
        return browser;
    }

    /// <summary>
    /// Formatting as yyyy-MM-dd makes the comparison independent of the stored time part and of
    /// culture.
    /// </summary>
    static string CutOff(string id) => Convert.ToDateTime(Run("SELECT CutOffDate FROM ReportingCutOffDate WHERE DistributorId = @Id", ("@Id", id))).ToString("yyyy-MM-dd");

    [Fact]
    public async Task AddSetsTheChosenDistributorsCutOffDate()
    {
        var id = Distributor();
        using var browser = await Open("");
        Assert.Contains("value=\"" + id + "\">066 Dist " + id + "</option>", browser.Html);
        Assert.Contains("Insert Succesfull", await browser.Post("btnAdd", ("lbDistributor", id), ("lblCutOffDt", "15-Mar-2026")));
        Assert.Equal("2026-03-15", CutOff(id));
    }

    [Fact]
    public async Task UpdateKeepsTheOldDateInTheHistory()
    {
        var id = Distributor("2026-03-15");
        using var browser = await Open(id);
        // The date box's input tag is isolated first, then its value attribute is read, so the
        // match holds whatever order the attributes come in.
        Assert.Equal("2026-03-15", Convert.ToDateTime(Regex.Match(Regex.Match(browser.Html, "<input[^>]*name=\"lblCutOffDt\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value).ToString("yyyy-MM-dd"));
        Assert.Contains("Insert Succesfull", await browser.Post("btnAdd", ("lblCutOffDt", "20-Apr-2026")));
        Assert.Equal("2026-04-20", CutOff(id));
        // Exactly one history row must hold the replaced date.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT count(*) FROM ReportingCutOffDateHistory WHERE DistributorId = @Id AND CutOffDate = '2026-03-15'", ("@Id", id))));
    }

    [Fact]
    public async Task AnEarlierDateIsRefused()
    {
        var id = Distributor("2026-03-15");
        using var browser = await Open(id);
        // The refusal shows the current date in dd/Mon/yyyy form, and the stored date must stay
        // unchanged.
        Assert.Contains("Cut Off Date must be greater than 15/Mar/2026", await browser.Post("btnAdd", ("lblCutOffDt", "01-Mar-2026")));
        Assert.Equal("2026-03-15", CutOff(id));
    }

    [Fact]
    public async Task DeleteMovesTheDateToTheHistory()
    {
        var id = Distributor("2026-03-15");
        using var browser = await Open(id);
        await browser.Post("btnDelete");
        // After the delete, no current row is left and the old date has gone to the history table.
        Assert.Null(Run("SELECT CutOffDate FROM ReportingCutOffDate WHERE DistributorId = @Id", ("@Id", id)));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT count(*) FROM ReportingCutOffDateHistory WHERE DistributorId = @Id", ("@Id", id))));
    }
}
