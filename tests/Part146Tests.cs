using System;
using System.Threading.Tasks;
using Xunit;

// Part 146: Group Firm Master (GroupFirmMaster.aspx, Masters 3270): the firms found by the start of their name, each name
// opening 127's AddGroupFirmMaster on its Id, with the list's Excel and text exports. The test makes the firms.
public class Part146Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task GroupFirmMasterFindsFirmsByTheStartOfTheirNameAndExportsThem()
    {
        string tag = NewId().Substring(8), one = NewId(), two = NewId(), other = NewId();
        Sql("INSERT INTO GroupFirmMaster (Id, Name) VALUES (@p0, @p3), (@p1, @p4), (@p2, @p5)",
            one, two, other, "P146 " + tag + " One", "P146 " + tag + " Two", "Q146 " + tag);
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('GroupFirmMaster.aspx')", await browser.Post("Btn-3270.000"));
        await browser.Open("GroupFirmMaster.aspx");
        Assert.Contains("AddGroupFirmMaster.aspx?Id=", browser.Html);
        var page = await browser.Post("btnSearch", ("txtName", "P146 " + tag));
        Assert.Contains($"AddGroupFirmMaster.aspx?Id={one}", page);
        Assert.Contains($"P146 {tag} Two", page);
        Assert.DoesNotContain($"Q146 {tag}", page);
        var text = Browser.FileText(await browser.PostForFile("Text"));
        Assert.Contains($"P146 {tag} One", text);
        Assert.DoesNotContain($"Q146 {tag}", text);
        await browser.Post("btnSearch", ("txtName", "P146 " + tag));
        var sheet = Browser.FileText(await browser.PostForPopupFile("Export"));
        Assert.Contains($"P146 {tag} Two", sheet);
    }
}
