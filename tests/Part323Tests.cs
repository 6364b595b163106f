using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 323: View Area Tree (Masters: the areas under India written to treeImgs/FetchedTree.xml) and Test Excel Issue
// (Administration: the files of the site's folder, the ticked one saved again as a workbook and opened).
public class Part323Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task AreasUnderIndiaAreWrittenToTheTreeFile()
    {
        string india = NewId(), zone = NewId(), city = NewId(), tag = zone.Substring(7);
        // No built page makes an area named India, the page's fixed root: the test makes one and takes it out again.
        foreach (var (id, name, parent, level) in new[] { (india, "India", "", "0000000001"), (zone, "323 Zone " + tag, india, "0000000002"), (city, "323 City " + tag, zone, "0000000003") })
        {
            Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
            Sql("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parent, level);
        }
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5021.000", "ViewAreaTree.aspx");
            var xml = System.Text.Encoding.UTF8.GetString(await browser.Download("treeImgs/FetchedTree.xml"));
            Assert.Contains($"<item text=\"{zone}\" id=\"323 Zone {tag}\" parent=\"India\">", xml);
            Assert.Contains($"<item text=\"{city}\" id=\"323 City {tag}\" parent=\"323 Zone {tag}\">", xml);
        }
        finally
        {
            foreach (var id in new[] { india, zone, city })
            {
                Sql("DELETE FROM AreaTree WHERE AreaId = @p0", id);
                Sql("DELETE FROM SubGroupMaster WHERE Id = @p0 AND GroupId = 'AREA'", id);
            }
        }
    }

    [Fact]
    public async Task TickedFileIsSavedAgainAsAWorkbookAndOpened()
    {
        string name = "323_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".xls", path = Path.Combine(Browser.SiteFolder(), name);
        // An export as the report screens write it beside the page: an HTML table named .xls.
        File.WriteAllText(path, "<html><body><table><tr><td>Item</td><td>Qty</td></tr><tr><td>323 Soap</td><td>15</td></tr></table></body></html>");
        try
        {
            using var browser = await Browser.AdminOnScreen("60.000", "5022.000", "TestExcelIssue.aspx");
            var box = Regex.Match(browser.Html, "name=\"(CheckBoxList1\\$\\d+)\"[^>]* value=\"([^\"]*)\" /><label[^>]*>[^<]*" + Regex.Escape(name) + "</label>");
            Assert.True(box.Success, "the file is not listed");
            var file = await browser.PostForPopupFile("__EVENTARGUMENT", ("__EVENTTARGET", box.Groups[1].Value), (box.Groups[1].Value, box.Groups[2].Value));
            Assert.Equal((byte)'P', file[0]);
            Assert.Contains("323 Soap", Browser.SheetText(file));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
