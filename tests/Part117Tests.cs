using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 117's screen, Outlet Type (Masters, 3170), opened from the menu. The outlet types are SubGroupMaster rows of
// group OUTLETTYPE, which the test writes to the database stand-in.
public class Part117Tests
{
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

    [Fact]
    public async Task OutletTypeFindsTheTypeAndOpensItForEditing()
    {
        string tag = "117T" + Random.Shared.Next(1000000, 9999999), id = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OUTLETTYPE', @p1, @p2), (@p3, 'ITEMTYPE', @p4, @p2)",
            id, tag + " Bar", tag + "B", Id15(), tag + " Can");
        using var browser = await Screen("10.000", "3170.000", "OutletType.aspx");
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", tag + "B"));
        Assert.Contains(">" + tag + " Bar</a>", page);
        Assert.DoesNotContain(tag + " Can", page);
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains("AddNew.aspx?Group=OUTLETTYPE&ID=" + id, page);
    }

    [Fact]
    public async Task OutletTypeExportsTheTypesFoundToExcelAndText()
    {
        string tag = "117E" + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'OUTLETTYPE', @p1, @p2)", Id15(), tag + " Kiosk", tag + "K");
        using var browser = await Screen("10.000", "3170.000", "OutletType.aspx");
        await browser.Post("btnSearch", ("txtName", tag), ("txtAlias", ""));
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_OutletTypeMaster_[^']*)'").Groups[1].Value;
        Assert.Contains(tag + " Kiosk", Browser.SheetText(await browser.Download(file)));
        var text = Encoding.UTF8.GetString(await browser.PostForFile("Text"));
        Assert.Contains("Outlet Type", text);
        Assert.Contains(tag + " Kiosk", text);
    }
}
