/*
 * Seeds area rows, sales-rep relevance and shelf hires straight into SalesDB, then drives the
 * shelf hire report through the admin browser to check how the report filters them. Run opens a
 * fresh connection for each statement and binds its values by position as @p0, @p1 and so on, so
 * each SQL text must name its parameters in the order the values are passed. A tag made from part
 * of the region id goes into every seeded name, so only rows from this run can match the
 * assertions. OpenReport calls AreaLevels.Restore, then reaches the report through the menu before
 * the tests post to it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 045: Shelf Hire Report (Reports, Database/Data/ControlMaster.sql 1450), the shelves hired from outlets between
// two dates, of the sales reps relevant to the regions and states chosen. No page in the build makes areas, sales
// reps' relevance or shelf hires, so the test writes its own to the database stand-in.
public class Part045Tests
{
    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Draws a number from 1000000 up to but not including int.MaxValue and left-pads it with zeros
    /// to 15 characters, so 1234567 becomes 000000001234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The menu button post must come before the tile post, and the tile's reply must contain the
    /// navigation to ShelfHireReport.aspx before the page itself is opened.
    /// </summary>
    static async Task<Browser> OpenReport()
    {
        AreaLevels.Restore();
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('ShelfHireReport.aspx')", await browser.Post("Btn-1450.000"));
        await browser.Open("ShelfHireReport.aspx");
        return browser;
    }

    [Fact]
    public async Task ListsTheShelfHiresOfTheRegionsSalesRepsBetweenTheDates()
    {
        string region = NewId(), area = NewId(), otherRegion = NewId(), otherArea = NewId();
        // The characters from index 8 of the 15-character region id give a 7-character suffix, so
        // the tag and every name built from it belong to this run.
        var tag = "P045 " + region.Substring(8);
        Run("INSERT INTO AreaLevelMaster (AreaId, DistrictId, District, StateId, State) VALUES (@p0, @p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " North");
        Run("INSERT INTO AreaLevelMaster (AreaId, DistrictId, District, StateId, State) VALUES (@p0, @p0, @p1, @p2, @p3)", otherArea, tag + " Far", otherRegion, tag + " South");
        // The second value goes into StateId, so the rep's relevance points at the area id, which
        // is the value the state list later offers and posts.
        Run("INSERT INTO AreaUserRelevance (SalesRepName, RegionId, StateId, InsertDate) VALUES (@p0, @p1, @p2, getdate())", tag + " Ravi", region, area);
        Run("INSERT INTO AreaUserRelevance (SalesRepName, RegionId, StateId, InsertDate) VALUES (@p0, @p1, @p2, getdate())", tag + " Sunil", otherRegion, otherArea);
        // Ravi's hire in March, his hire in February (before the dates), and Sunil's in March (another region).
        int id = Random.Shared.Next(1000000, 100000000);
        // ToDate is three months after FromDate, so the hire starting on the fifth of March ends
        // on the fifth of June, as the result row shows. Id counts up by one per row from a single
        // random start.
        foreach (var (rep, outlet, from, amount) in new[] { ("Ravi", "Corner Store", "2024-03-05", 1500.5m), ("Ravi", "Old Store", "2024-02-10", 700m), ("Sunil", "Far Store", "2024-03-07", 900m) })
            Run("INSERT INTO ShelfHire (Id, OutletName, CustomerId, SRName, FromDate, ToDate, ShelfHireAmt, ModeOfSettlement) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 'Cheque')",
                id++, tag + " " + outlet, NewId(), tag + " " + rep, DateTime.Parse(from), DateTime.Parse(from).AddMonths(3), amount);

        using var browser = await OpenReport();
        Assert.Contains($"<option value=\"{region}\">{tag} North</option>", browser.Html);
        Assert.Contains($"<option value=\"{tag} Ravi\">{tag} Ravi</option>", browser.Html);
        // Posting with lstRegion as the event target acts as the region list's post-back, and the
        // reply's state list must then hold only the area tied to that region.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "lstRegion"), ("lstRegion", region));
        Assert.Contains($"<option value=\"{area}\">{tag} Area</option>", page);
        Assert.DoesNotContain($"{tag} Far</option>", page);

        // The range from the first to the last of March keeps the hire on the fifth of March and
        // drops the one in February, while the chosen region and area drop the other region's
        // hire.
        page = await browser.Post("btnGo", ("lstRegion", region), ("lstState", area), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        // The amount may render as 1500.5 or 1500.50, so the pattern allows an optional final
        // zero. The point is escaped so it matches only a literal dot.
        Assert.Matches($"<td>{tag} Ravi</td><td>{tag} Corner Store</td>.*<td>05 Mar 2024</td><td>05 Jun 2024</td><td>1500\\.50?</td><td>Cheque</td>", page);
        Assert.DoesNotContain(tag + " Old Store", page);
        Assert.DoesNotContain(tag + " Far Store", page);
        // The export is an image button, so its post carries click coordinates, and the file it
        // returns must contain the kept hire.
        Assert.Contains(tag + " Corner Store", Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"))));
    }

    [Fact]
    public async Task AsksForTheDatesWhenOneIsEmpty()
    {
        using var browser = await OpenReport();
        // Only the from date is empty, yet the report is still refused, so one missing bound is
        // enough to stop it.
        var page = await browser.Post("btnGo", ("txtFromDate", ""), ("txtToDate", "31-Mar-2024"));
        Assert.Contains("Please select date", page);
    }
}
