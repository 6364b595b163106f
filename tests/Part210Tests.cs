using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 210: Distributor File Upload Status (Reports), a row a distributor of the admin's areas, a column a day of the
// last N days up to a date, marked on the days a file of its was imported, and the same as an Excel sheet. No page in
// the build makes regions, distributors or their imported files, so the test writes its own: a region of the admin's,
// two distributors of two branches in it, a file of the first imported on the second of three days.
public class Part210Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task MarksTheDaysWithAFileImportedAndExportsThem()
    {
        string region = NewId(), area = NewId(), dist = NewId(), other = NewId(), branch = NewId(), otherBranch = NewId();
        var tag = "P210 " + area.Substring(7);
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " Region");
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", region + "," + area + ",");
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, region);
        foreach (var (d, b) in new[] { (dist, branch), (other, otherBranch) })
            Sql("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive, BranchId, Branch) VALUES (@p0, @p1, @p0, @p2, 1, @p3, @p4)",
                d, tag + " Dist " + d, area, b, tag + " Branch " + b);
        Sql("INSERT INTO FileWiseHashCode (DistributorId, LastImportDate, FileName) VALUES (@p0, '2025-03-09 10:30:00', 'sales.txt')", dist);

        using var browser = await Browser.AdminOnScreen("35.000", "4120.000", "distributorfileuploadstatus.aspx");
        Assert.Contains($"<option value=\"{region}\">{tag} Region</option>", browser.Html);
        Assert.Contains($"<option value=\"{branch}\">{tag} Branch {branch}</option>", browser.Html);

        // The three days up to 10 Mar 2025 of the first branch: its distributor, Yes on the 9th, No on the others.
        var page = await browser.Post("btnGenerate", ("txtDate", "10-Mar-2025"), ("txtNDays", "3"), ("ddlBranch", branch));
        Assert.Matches("<th[^>]*>08/Mar</th><th[^>]*>09/Mar</th><th[^>]*>10/Mar</th>", page);
        var row = Regex.Match(page, "<tr>(?:(?!</tr>).)*" + Regex.Escape(tag + " Dist " + dist) + ".*?</tr>", RegexOptions.Singleline).Value;
        Assert.Matches("<td style=\"background-color:Red;\">No</td><td style=\"background-color:Green;\">Yes</td><td style=\"background-color:Red;\">No</td>", row);
        Assert.DoesNotContain(tag + " Dist " + other, page);

        // Export To Excel: the same marks in the sheet that the page opens.
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExcel"));
        Assert.Contains("Distributor File Upload Status", sheet);
        Assert.Matches("<TD>" + Regex.Escape(tag + " Dist " + dist) + "</TD>.*<TD bgcolor='Red'>No</TD><TD bgcolor='Green'>Yes</TD><TD bgcolor='Red'>No</TD>", sheet);
    }

    [Fact]
    public async Task AsksForTheNumberOfDays()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4120.000", "distributorfileuploadstatus.aspx");
        Assert.DoesNotContain("Enter the number of days", browser.Html);
        Assert.Contains("Enter the number of days", await browser.Post("btnGenerate", ("txtNDays", "")));
    }
}
