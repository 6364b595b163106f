using System;
using System.Threading.Tasks;
using Xunit;

// Part 148: Beat Compliance Report (Reports, 3451; zylemminibeatcompliancereport.aspx, pridaTia.SelsalixMiniBeatComplianceReport):
// each executive's beats between two dates, the days of his journey plan with retailers to visit, covered when he booked
// an order at one of the day's outlets. No page in the build takes journey plans or the salesmen's orders: the tests write them.
public class Part148Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Report()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('zylemminibeatcompliancereport.aspx')", await browser.Post("Btn-3451.000"));
        await browser.Open("zylemminibeatcompliancereport.aspx");
        return browser;
    }

    [Fact]
    public async Task ShowsTheExecutivesBeatsCoveredAndUncoveredAndExportsThemAsCsv()
    {
        string tag = NewId().Substring(8), salesman = NewId(), shop = NewId(), kiosk = NewId(), area = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p2, @p2, @p2); INSERT INTO UserMaster (Id, Name, Type, IsActive, AreaId) VALUES (@p0, @p1, 2, 1, @p2); INSERT INTO PUSER (UserId, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1);" +
            "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", salesman, "148 Salesman <b>" + tag, area);  // a name with markup shows as text
        // Three beats in May 2031 (the 5th: both outlets; the 12th and the 30th: the shop); an order at the kiosk on the 5th.
        var plan = Run("INSERT INTO MJPMaster (ExecutiveID, MonthYear, IsActive) VALUES (@p0, '2031-05-01', 1); SELECT MAX(ID) FROM MJPMaster WHERE ExecutiveID = @p0", salesman);
        foreach (var (outlet, day) in new[] { (shop, 5), (kiosk, 5), (shop, 12), (shop, 30) })
            Run("INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID) VALUES (@p0, @p1, '2', @p2)", plan, new DateTime(2031, 5, day), outlet);
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p0, @p1, '2031-05-05 11:00', @p2)", Random.Shared.Next(1000000, int.MaxValue), int.Parse(kiosk), salesman);

        using var browser = await Report();
        Assert.Contains($"<option value=\"{salesman}\">148 Salesman &lt;b&gt;{tag}</option>", browser.Html);
        // The 30th falls after the To Date: two beats, one covered (his area chosen from the area tree).
        var page = await browser.Post("btnGo", ("txtFromDate", "01-May-2031"), ("txtToDate", "20-May-2031"), ("lstUser", salesman), ("txtAreaName", "148 Area"), ("txtAreaID", area));
        Assert.Contains($"<td>148 Salesman &lt;b&gt;{tag}</td><td>2</td><td>1</td><td><b><a href= \"javascript: myFunction('UncoveredRouteDetails.aspx?ID={salesman}')\" > 1</a></b></td><td>50.00</td>", page);
        var report = browser.Url;
        var csv = await browser.Post("btnExportCSV");
        Assert.Contains("Beat Compliance Report", csv);
        Assert.Contains($"148 Salesman <b>{tag}", csv);
        Assert.DoesNotContain(salesman, csv);
        browser.Back(report, page);
        Assert.Contains($"148 Salesman <b>{tag}", await browser.Post("btnExportCSV"));  // a second export leaves the report whole
    }

    [Fact]
    public async Task AsksForADate()
    {
        using var browser = await Report();
        Assert.Contains("Please select date", await browser.Post("btnGo"));
    }
}
