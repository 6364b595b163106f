using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 080's SelsalixMiniSalesmanWorkingScoreCards (pridaTia), opened from the menu (Reports, row 1145, which came
// with 014's copy of the page). No page in the build makes the salesmen, customers and bills it reads, so the tests
// write them to the database stand-in.
public class Part080Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Logs in as admin and opens the screen from the Reports tile on the menu.
    static async Task<Browser> Screen()
    {
        const string url = "SelsalixMiniSalesmanWorkingScoreCards.aspx";
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-1145.000"));
        await browser.Open(url);
        return browser;
    }

    // A salesman under admin with two customers in one area, one of them billed twice this month: the current month
    // of the current financial year (the page's defaults) shows two working days and one of two outlets billed.
    [Fact]
    public async Task SelsalixMiniSalesmanWorkingScoreCardsShowsTheSalesmansDaysBeatsAndCoverage()
    {
        AreaLevels.Restore();
        var tag = "080W" + Tag();
        string salesman = NewId(), area = NewId(), billed = NewId(), idle = NewId(), division = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", salesman), ("@Name", tag + " Salesman"));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@U, @P)", ("@U", salesman), ("@P", Admin));
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@A, @AN, @R, @RN)", ("@A", area), ("@AN", tag + " Beat"), ("@R", NewId()), ("@RN", tag + " Region"));
        foreach (var customer in new[] { billed, idle })
        {
            Run("INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@C, @Name, @A)", ("@C", customer), ("@Name", tag + " Outlet"), ("@A", area));
            Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@C, @D, @U)", ("@C", customer), ("@D", division), ("@U", salesman));
        }
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        foreach (var day in new[] { month, month.AddDays(1) })
            Run("INSERT INTO Sales (CustomerId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@C, @V, @D, 5)", ("@C", billed), ("@V", NewId()), ("@D", day));
        using var browser = await Screen();
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlSalesman", salesman));
        string Part(string id) => System.Text.RegularExpressions.Regex.Match(page, "<div id=\"" + id + "\">(.*?)</div>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
        Assert.Contains($"<td>{month:yyyy-MM-dd}</td>", Part("attendance"));
        Assert.Contains($"<td>{month.AddDays(1):yyyy-MM-dd}</td>", Part("attendance"));
        Assert.Contains($"<td>{tag} Beat</td><td>2</td><td>1</td><td>2</td>", Part("beatDetails"));
        Assert.Contains("<td>Working Days</td><td>2</td>", Part("scoreCard"));
        Assert.Matches("<td>Outlets Billed</td><td>1</td><td>2</td><td>50(\\.0+)?</td>", Part("scoreCard"));
        Assert.Contains(tag + " Beat", Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"))));
    }

    // Export before any Go has nothing to export, and the page says so.
    [Fact]
    public async Task SelsalixMiniSalesmanWorkingScoreCardsExportBeforeGoFindsNoData()
    {
        using var browser = await Screen();
        Assert.Contains("Data not found", await browser.Post("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1")));
    }

    [Fact]
    public async Task SelsalixMiniSalesmanWorkingScoreCardsAsksForASalesman()
    {
        AreaLevels.Restore();
        using var browser = await Screen();
        Assert.Contains("id=\"lblErrorMsg\">Select Salesman", await browser.Post("btnGo"));
    }
}
