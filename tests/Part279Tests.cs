using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 279: Distributor Type (Masters 4512), opened from the menu: the DISTRIBUTORTYPE rows of SubGroupMaster found by
// alias, exported to Excel and text (the role items 4513-4514 enable the buttons), and a row opened in 004's AddNew.
public class Part279Tests
{
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task DistributorTypeFindsTheTypeAndOpensItForEditing()
    {
        string tag = "279D" + Random.Shared.Next(1000000, 9999999), id = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'DISTRIBUTORTYPE', @p1, @p2), (@p3, 'LICENCETYPE', @p4, @p2)",
            id, tag + " Stockist", tag + "S", Id15(), tag + " Bar");
        using var browser = await Browser.AdminOnScreen("10.000", "4512.000", "DistributorType.aspx");
        var page = await browser.Post("btSearch", ("txtDistributorType", ""), ("txtAlias", tag + "S"));
        Assert.Contains(">" + tag + " Stockist</a>", page);
        Assert.DoesNotContain(tag + " Bar", page);
        Assert.Contains(tag + " Stockist", Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains(tag + " Stockist", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains("AddNew.aspx?Group=DISTRIBUTORTYPE&ID=" + id, page);
    }
}
