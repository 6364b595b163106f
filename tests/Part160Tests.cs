using System;
using System.Threading.Tasks;
using Xunit;

// Part 160: pridaTia.DistributorReOrderReport, the fuller copy of 042's Stock Re-Order Status (Reports, 1422); its report is
// tested in Part042Tests. Here: the area box's Get lists the distributors under the areas typed in, of the user's areas only.
public class Part160Tests
{
    [Fact]
    public async Task GetListsTheDistributorsOfTheAreasTyped()
    {
        // An area of the admin's with a distributor in the area below it, and an area not the admin's with one.
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), other = (long.Parse(id) - 1).ToString().PadLeft(15, '0'), sub = (long.Parse(id) - 2).ToString().PadLeft(15, '0');
        Db.Positional("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0 + ','), (@p4, @p0 + ',' + @p4), (@p1, @p1 + ',');" +
            "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p2, @p4, 1), (@p1, @p3, @p1, 1)",
            new object[] { id, other, "P160 Dist " + id, "P160 Other " + id, sub });
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('DistributorReOrderReport.aspx')", await browser.Post("Btn-1422.000"));
        await browser.Open("DistributorReOrderReport.aspx");
        var page = await browser.Post("btnGetDistributor", ("txtAreaID", id));
        Assert.Contains(">P160 Dist " + id + "<", page);
        Assert.DoesNotContain("P160 Other " + id, page);
        // An empty box lists those of all the admin's areas, not the other area's.
        page = await browser.Post("btnGetDistributor", ("txtAreaID", ""));
        Assert.Contains(">P160 Dist " + id + "<", page);
        Assert.DoesNotContain("P160 Other " + id, page);
    }
}
