using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 271, second half: Branch (Masters, 4480), Distributor Sign Off (Transactions, 4481) and Smile Service ERP Code
// CSV (Imports, 4482), each opened from the menu, on branches, areas and distributors that the tests write; Edit
// Favourites, the popup that 286's Favourite Reports (Administration, 4483) opens for a favourite report the test writes
// as the favourite screens keep it (the mailer folder's XML files and the tables).
public class Part271bTests
{
    const string Admin = "000000000000001";

    static int Number() => Random.Shared.Next(1000000, int.MaxValue);

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // A distributor in an area of its own: (its id, its name, the area).
    static (string Dist, string Name, string Area) Distributor(string prefix)
    {
        int number = Number();
        string dist = number.ToString().PadLeft(15, '0'), area = Number().ToString().PadLeft(15, '0'), name = prefix + " " + number;
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Id) VALUES (@p1, @p2, @p0, @p3);" +
            " INSERT INTO DistributorMaster (Id) VALUES (@p1)", area, dist, name, number);
        return (dist, name, area);
    }

    [Fact]
    public async Task BranchFindsTheBranchesOfTheNameAndExportsThem()
    {
        string tag = "271B" + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p2), (@p3, 'BRAND', @p4, @p2)",
            Number().ToString().PadLeft(15, '0'), tag + " North", tag + "N", Number().ToString().PadLeft(15, '0'), tag + " Cola");
        using var browser = await Browser.AdminOnScreen("10.000", "4480.000", "frmBranch.aspx");
        var page = await browser.Post("btnSearch", ("txtName", tag), ("txtAlias", ""));
        Assert.Contains(">" + tag + " North</a>", page);
        Assert.DoesNotContain(tag + " Cola", page);
        Assert.Contains(tag + " North", Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains(tag + " North", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }

    // The area's distributors listed; the ticked one signed off with the database's clock, in both tables.
    [Fact]
    public async Task DistributorSignOffStampsTheTickedDistributors()
    {
        var (dist, name, area) = Distributor("DSO Dist");
        using var browser = await Browser.AdminOnScreen("45.000", "4481.000", "DistributorSignOff.aspx");
        var page = await browser.Post("btnFetchDist", ("txtAreaName", "DSO Area"), ("txtAreaID", area));
        Assert.Contains("<td>" + name + "</td>", page);
        var tick = Regex.Match(page, "name=\"([^\"]*chkbox)\"").Groups[1].Value;
        page = await browser.Post("btnUpdate", (tick, "on"));
        var date = (string)Sql("SELECT SignOffDate FROM PDistributor WHERE DistributorId = @p0", dist);
        Assert.Matches("^\\d{2}-[A-Z][a-z]{2}-\\d{4}$", date);
        Assert.Equal(DateTime.Parse(date).Date, ((DateTime)Sql("SELECT SignOffDatetime FROM DistributorMaster WHERE Id = @p0", dist)).Date);
        Assert.Contains("<td>" + name + "</td><td>" + date + " ", page);
    }

    // The ERP codes of a CSV file in the page's format (a heading line, then distributor and code): the known
    // distributor's code saved under its padded id (the import told a success, though the last row is unknown), the
    // unknown one listed back.
    [Fact]
    public async Task SmileServiceErpCodeCsvSavesTheKnownDistributorsCodes()
    {
        var (dist, _, _) = Distributor("SSE Dist");
        string unknown = Number().ToString(), code = "SSE" + Random.Shared.Next(100000, 999999);
        using var browser = await Browser.AdminOnScreen("30.000", "4482.000", "SmileServiceERPCodeCSV.aspx");
        Assert.Contains("Please select File for Upload", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
        var csv = $"DistributorId,SmileServiceERPCode\r\n{long.Parse(dist)},{code}\r\n{unknown},X{code}\r\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "SSE" + code + ".csv", Encoding.UTF8.GetBytes(csv)));
        Assert.Contains("File Imported Successfully", page);
        Assert.Contains("Below entries does not exists.", page);
        Assert.Contains("<td>" + unknown + "</td><td>X" + code + "</td>", page);
        Assert.Equal(code, Sql("SELECT SmileServiceERPCode FROM SmileServiceERPCodeMapping WHERE DistributorId = @p0", dist));
    }

    // The site's folder (site/ beside tests/), whose Mailer folder is the SAPLMAILERPATH setting's.
    static string Mailer()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "site", "web.config"))) dir = dir.Parent;
        return Directory.CreateDirectory(Path.Combine(dir.FullName, "site", "Mailer")).FullName;
    }

    // The admin's mailed favourite report (Excel, daily) in the mailer's two XML files and the tables; the files hold
    // only this favourite (the reader stops at an entry that lacks one of its elements, as other tests' entries may); the
    // files are put back as they were and the rows taken out when the test ends.
    static async Task WithFavourite(Func<string, string, Task> test)
    {
        string id = Number().ToString().PadLeft(15, '0'), title = "P271 Fav " + id.Substring(8);
        string reports = Path.Combine(Mailer(), "FavouriteReport.xml"), users = Path.Combine(Mailer(), "FavouriteReportUsers.xml");
        string oldReports = File.Exists(reports) ? File.ReadAllText(reports) : null, oldUsers = File.Exists(users) ? File.ReadAllText(users) : null;
        File.WriteAllText(reports, $"<DocumentElement><FAVOURITEREPORT><Id>{id}</Id><ControlId>1356.000</ControlId><UserId>{Admin}</UserId><ReportTitle>{title}</ReportTitle>" +
            "<Criteria>Area : All : Period : This Month</Criteria><Format>2</Format><Action>1</Action><Frequency>1</Frequency><ExecutedOn /><Executeperuser>0</Executeperuser>" +
            "<IsCompanyDashboard>0</IsCompanyDashboard><SendMailAs>2</SendMailAs><DayFrequency /><SendAt>-1</SendAt><TimeFrequency /><StartEndTime /><CriteriaControlValue /></FAVOURITEREPORT></DocumentElement>");
        File.WriteAllText(users, $"<DocumentElement><FAVOURITEREPORTUSERS><FavouriteId>{id}</FavouriteId><UserId>{Admin}</UserId><IsDashboard>False</IsDashboard><GraphType /><IsPreProcessed>0</IsPreProcessed><DisplayOrder>1</DisplayOrder></FAVOURITEREPORTUSERS></DocumentElement>");
        Sql("INSERT INTO FavouriteReport (Id, ControlId, UserId, ReportTitle, Criteria, Format, Action, Frequency, SendMailAs) VALUES (@p0, 1356, @p1, @p2, 'Area : All', '2', 1, '1', '2');" +
            " INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard, GraphType, IsPreProcessed, DisplayOrder) VALUES (@p0, @p1, 0, '', 0, 1)", id, Admin, title);
        try { await test(id, title); }
        finally
        {
            if (oldReports == null) File.Delete(reports); else File.WriteAllText(reports, oldReports);
            if (oldUsers == null) File.Delete(users); else File.WriteAllText(users, oldUsers);
            Sql("DELETE FROM FavouriteReportUsers WHERE FavouriteId = @p0; DELETE FROM FavouriteReport WHERE Id = @p0", id);
        }
    }

    // Favourite Reports lists the admin's favourite, whose link opens Edit Favourites on it: a new title and a weekly
    // frequency saved in the table and the mailer's file, its user kept; a day-wise frequency with no day is refused.
    [Fact]
    public Task EditFavoritesSavesTheFavouritesNewTitleAndFrequency() => WithFavourite(async (id, title) =>
    {
        using var browser = await Browser.AdminOnScreen("60.000", "4483.000", "Favourites.aspx");
        var page = await browser.Post("btnSearch", ("txtName", title));
        var link = Regex.Match(page, "window.open\\('(EditFavorites.aspx\\?Id=" + id + ")'").Groups[1].Value;
        Assert.NotEqual("", link);
        page = await browser.Open(link);
        Assert.Contains("value=\"" + title + "\"", page);
        Assert.Matches("<option value=\"" + Admin + "\">Administrator</option>", page);
        Assert.Contains("Please select Days for report.", await browser.Post("btUpdate", ("cmbFrequency", "8")));
        page = await browser.Post("btUpdate", ("pridaTia", title + " New"), ("cmbFrequency", "2"));
        Assert.Contains("self.close()", page);
        Assert.Equal(title + " New", Sql("SELECT ReportTitle FROM FavouriteReport WHERE Id = @p0", id));
        Assert.Equal("2", Sql("SELECT Frequency FROM FavouriteReport WHERE Id = @p0", id));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND UserId = @p1", id, Admin)));
        Assert.Contains("<ReportTitle>" + title + " New</ReportTitle>", File.ReadAllText(Path.Combine(Mailer(), "FavouriteReport.xml")));
    });

    // Renamed to the title of a second favourite in the mailer's file, the favourite is refused and keeps its title.
    [Fact]
    public Task EditFavoritesRefusesATitleAnotherFavouriteHas() => WithFavourite(async (id, title) =>
    {
        string other = Number().ToString().PadLeft(15, '0'), reports = Path.Combine(Mailer(), "FavouriteReport.xml"), xml = File.ReadAllText(reports);
        var second = Regex.Match(xml, "<FAVOURITEREPORT>.*</FAVOURITEREPORT>").Value.Replace(id, other).Replace(title, title + " Other");
        File.WriteAllText(reports, xml.Replace("</DocumentElement>", second + "</DocumentElement>"));
        using var browser = await Browser.AdminOnScreen("60.000", "4483.000", "Favourites.aspx");
        await browser.Open("EditFavorites.aspx?Id=" + id);
        Assert.Contains("Favourite report with this title already exists", await browser.Post("btUpdate", ("pridaTia", title + " Other")));
        Assert.Equal(title, Sql("SELECT ReportTitle FROM FavouriteReport WHERE Id = @p0", id));
    });

    // All users checked on a favourite that the admin already receives: saved, the admin gets it once.
    [Fact]
    public Task EditFavoritesAllUsersKeepsEachUserOnce() => WithFavourite(async (id, title) =>
    {
        using var browser = await Browser.AdminOnScreen("60.000", "4483.000", "Favourites.aspx");
        var page = await browser.Open("EditFavorites.aspx?Id=" + id);
        // The admin's box in the users' grid stays checked, as a browser posts it.
        var admin = (Regex.Match(page, "name=\"([^\"]*chkbox)\" checked=\"checked\"[^>]*/><label[^>]*>Administrator-").Groups[1].Value, "on");
        await browser.Post("chkAllRights", admin, ("chkAllRights", "on"), ("__EVENTTARGET", "chkAllRights"));
        Assert.Contains("self.close()", await browser.Post("btUpdate", admin, ("chkAllRights", "on")));
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM FavouriteReportUsers WHERE FavouriteId = @p0 AND UserId = @p1", id, Admin)));
    });

    // A free-text favourite (control 500, which has no tile of its own) saved as it stands: the popup closes.
    [Fact]
    public Task EditFavoritesSavesAFreeTextFavourite() => WithFavourite(async (id, title) =>
    {
        string reports = Path.Combine(Mailer(), "FavouriteReport.xml");
        File.WriteAllText(reports, File.ReadAllText(reports).Replace("<ControlId>1356.000</ControlId>", "<ControlId>500.000</ControlId>"));
        using var browser = await Browser.AdminOnScreen("60.000", "4483.000", "Favourites.aspx");
        await browser.Open("EditFavorites.aspx?Id=" + id);
        Assert.Contains("self.close()", await browser.Post("btUpdate"));
    });
}
