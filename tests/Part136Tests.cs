using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 136's screens, each opened from the menu: Unknown Party List (Reports, 3360; page BoxSaleSummary.aspx, class
// UnknownPartyList). The distributors, their parties and sales are written to the database stand-in by the tests.
public class Part136Tests
{
    const string Admin = "000000000000001";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> Screen(string group, string id, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + url + "')", await browser.Post("Btn-" + id));
        await browser.Open(url);
        return browser;
    }

    // A distributor in an area of the admin's.
    static string Distributor(string name)
    {
        string id = Id15(), area = Id15();
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, 'Area', @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, IsActive) VALUES (@p2, @p3, @p1, 'Area', 1)", Admin, area, id, name);
        return id;
    }

    [Fact]
    public async Task UnknownPartyListShowsTheDistributorsUnlinkedPartiesAndExportsThem()
    {
        string tag = "136U" + Random.Shared.Next(1000000, 9999999), dist = Distributor(tag + " Dist");
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'P1', @p1, NULL), (@p0, 'P2', @p2, @p3);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, CustomerCode, SaleQuantity) VALUES (@p0, 'V1', 'P1', 7), (@p0, 'V2', 'P1', 5)",
            dist, tag + " Unknown", tag + " Linked", Id15());
        using var browser = await Screen("35.000", "3360.000", "BoxSaleSummary.aspx");
        Assert.Contains(tag + " Dist", browser.Html);
        var page = await browser.Post("btnGenerate", ("ddlDistributor", dist));
        Assert.Contains(tag + " Unknown", page);
        Assert.Matches(tag + " Unknown</td>(\\s*<td[^>]*>[^<]*</td>){3}\\s*<td[^>]*>2</td>\\s*<td[^>]*>12", page);
        Assert.DoesNotContain(tag + " Linked", page);
        var file = Regex.Match(await browser.Post("btnExportExcel", ("ddlDistributor", dist)), "window.open\\('([^']*_UnknownPartyList_[^']*)'").Groups[1].Value;
        Assert.Contains(tag + " Unknown", Browser.FileText(await browser.Download(file)));
    }
}
