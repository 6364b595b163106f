using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 318: Route Master (Masters 4871, pridaTia.RouteMaster): the routes found by name or alias, exported to Excel
// (the popup's file) and to text; its export buttons are enabled by the 'Route - ExportToExcel/ExportToText' rights.
public class Part318Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task FindsRoutesByNameOrAliasAndExportsThem()
    {
        var tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        Sql("INSERT INTO RouteMaster (Name, Alias, Active) VALUES (@p0, @p1, 1), (@p2, @p3, 1)",
            "318 North " + tag, "N" + tag, "318 South " + tag, "S" + tag);
        using var browser = await Browser.AdminOnScreen("10.000", "4871.000", "RouteMaster.aspx");
        var page = await browser.Post("btSearch", ("txtName", "318 North " + tag));
        Assert.Matches($"<td>\\d+</td><td>318 North {tag}</td><td>N{tag}</td>", page);
        Assert.DoesNotContain("318 South " + tag, page);
        page = await browser.Post("btSearch", ("txtName", ""), ("txtAlias", "S" + tag));
        Assert.Contains($"<td>318 South {tag}</td>", page);
        Assert.DoesNotContain("318 North " + tag, page);
        Assert.Contains("318 South " + tag, Browser.FileText(await browser.PostForPopupFile("Export", ("txtAlias", "S" + tag))));
        var text = Encoding.UTF8.GetString(await browser.PostForFile("Text", ("txtAlias", "S" + tag)));
        Assert.Contains("318 South " + tag, text);
    }
}
