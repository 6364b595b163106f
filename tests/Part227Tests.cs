using System;
using System.Threading.Tasks;
using Xunit;

// Part 227: Distributor Order (Transactions 4210): every distributor by name and a period, both dates today on the first
// load (a postback keeps the dates typed and the distributor chosen); its Go and Add New do nothing, and Reset chooses
// the first distributor. No built page makes distributors, so the test writes one.
public class Part227Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task TheDistributorsAreListedAndResetTakesTodayAndTheFirstDistributor()
    {
        string dist = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1)", dist, "P227 Dist " + dist);
        using var browser = await Browser.AdminOnScreen("45.000", "4210.000", "DistributorOrder.aspx");
        string today = DateTime.Now.ToString("dd-MMM-yyyy");
        Assert.Contains($"value=\"{dist}\">P227 Dist {dist}</option>", browser.Html);
        Assert.Contains($"name=\"txtFromDate\" id=\"txtFromDate\"", browser.Html);
        var page = await browser.Post("btnReset", ("ddlDistributorId", dist), ("txtFromDate", "01-Jan-2020"), ("txtToDate", "31-Jan-2020"));
        Assert.DoesNotContain("01-Jan-2020", page);
        Assert.Contains($"value=\"{today}\" name=\"txtFromDate\"", page);
        Assert.Contains($"value=\"{today}\" name=\"txtToDate\"", page);
        Assert.Matches("<select name=\"ddlDistributorId\" id=\"ddlDistributorId\">\\s*<option selected=\"selected\"", page);
    }

    [Fact]
    public async Task GoKeepsTheChosenDistributorAndTheDatesTyped()
    {
        string first = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), dist = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        // Another distributor that comes before it by name, so that the list's first is not the one chosen.
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1), (@p2, @p3)", first, "P227 A " + first, dist, "P227 Go " + dist);
        using var browser = await Browser.AdminOnScreen("45.000", "4210.000", "DistributorOrder.aspx");
        var page = await browser.Post("btnGo", ("ddlDistributorId", dist), ("txtFromDate", "01-Jan-2020"), ("txtToDate", "31-Jan-2020"));
        Assert.Contains($"<option selected=\"selected\" value=\"{dist}\">", page);
        Assert.Contains("value=\"01-Jan-2020\" name=\"txtFromDate\"", page);
        Assert.Contains("value=\"31-Jan-2020\" name=\"txtToDate\"", page);
    }
}
