using System;
using System.Threading.Tasks;
using Xunit;

// Part 321's Product Launching Report (Reports 5082): Generate, through SP_TalnerexLaunchingFlagExeSummary, on an outlet
// of a distributor of the test's branch, under an area the test gives the admin.
public class Part321eTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static string Tag(string part) => part + Random.Shared.Next(1000000, 9999999);

    // The benchmark brand sells 120 over the 12 months of the target period: 10 a month, 2 purchases, a target of 50 %,
    // 5 a month, 15 for Aug-Oct 2011; the SKU sells 3 in August and 4 in October, the YTD SKU 2: 9, 60 % achieved;
    // its purchases of 5 Aug and 5 Oct are 61 days apart (one F-60), its last 11 days before the end (status OK); the
    // export, opened through the page's link, holds the outlet's row.
    [Fact]
    public async Task ProductLaunchingReportGeneratesAndExportsAnOutletsSalesAgainstItsBenchmark()
    {
        string tag = Tag("321L"), branch = Id15(), area = Id15(), user = Id15(), dist = Id15(), cust = Id15(),
            bench = Id15(), sku = Id15(), ytd = Id15(), benchBrand = Id15(), brand = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRANCH', @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p2, @p1, @p2);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p2); INSERT INTO UserMaster (Id, Name, BranchId, AreaId) VALUES (@p3, @p1, @p0, @p2);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, BranchId, AreaId, IsActive) VALUES (@p4, @p1, @p0, @p2, 1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p5, @p6);" +
            " INSERT INTO PItem (ItemId, Item, ItemAlias, BrandId, Brand, BrandAlias, ItemSize) VALUES (@p7, @p1, 'B' + @p1, @p10, @p1, 'BB' + @p1, '750ML'), (@p8, @p1, 'S' + @p1, @p11, @p1, 'SB' + @p1, '750ML'), (@p9, @p1, 'Y' + @p1, @p11, @p1, 'SB' + @p1, '375ML');" +
            " INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p4, '2010-09-10', @p5, @p7, 60), (@p4, '2011-03-10', @p5, @p7, 60)," +
            " (@p4, '2011-08-05', @p5, @p8, 3), (@p4, '2011-10-05', @p5, @p8, 4), (@p4, '2011-10-20', @p5, @p9, 2)",
            branch, tag, area, user, dist, cust, tag + " Outlet", bench, sku, ytd, benchBrand, brand);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "5082.000", "ProductLaunchingReport.aspx");
            var page = await browser.Post("btnGenerate", ("ddlBranch", branch), ("ddlBrand", benchBrand + "_BB" + tag), ("ddlSku", sku + "_S" + tag),
                ("ddlYtdSku", ytd + "_Y" + tag), ("txtTargetPer", "50"), ("txtFromDt", "01-Aug-2011"), ("txtToDt", "31-Oct-2011"),
                ("txtTargerFromDate", "01-Aug-2010"), ("txtTargetToDate", "31-Jul-2011"));
            Assert.Contains("<td align=left>" + tag + " Outlet</td><td align=left></td><td align=left></td><td align=left></td>" +
                "<td>10.0</td><td>2</td><td>5.0</td><td>3</td><td>0</td><td>4</td><td>7</td><td>2</td><td>9</td><td>15</td><td>60%</td><td align=left>OK</td>" +
                "<td><SPAN title=''>0</SPAN></td><td><SPAN title='05 Aug 2011 - 05 Oct 2011'>1</SPAN></td>", page);
            var file = Browser.FileText(await browser.PostForPopupFile("btnExportToExcel"));
            Assert.Contains(tag + " Outlet", file);
            Assert.Contains("05 Aug 2011 - 05 Oct 2011", file);
        }
        finally
        {
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM PItem WHERE ItemId IN (@p1, @p2, @p3); DELETE FROM PCustomer WHERE CustomerId = @p4;" +
                " DELETE FROM PDistributor WHERE DistributorId = @p0; DELETE FROM UserMaster WHERE Id = @p5; DELETE FROM UserAreaMapping WHERE UserAreaId = @p6;" +
                " DELETE FROM AreaParentList WHERE AreaId = @p6; DELETE FROM SubGroupMaster WHERE Id = @p7", dist, bench, sku, ytd, cust, user, area, branch);
        }
    }
}
