using System;
using System.Threading.Tasks;
using Xunit;

// Part 166: Product Promotion Master (Masters, 3600): every active product of the admin's distributors with the dates of its
// promotion (PromotionMaster rows that 121's Product Promotion Details saves; here the test writes them), and its Excel export.
public class Part166Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> OpenFromMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('productpromotionmaster.aspx')", await browser.Post("Btn-3600.000"));
        await browser.Open("productpromotionmaster.aspx");
        return browser;
    }

    [Fact]
    public async Task SearchShowsTheProductsPromotionDatesAndExportsThem()
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p0, 1); INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p2, 1);" +
            "INSERT INTO PromotionMaster (ID, DistributorId, DistProductCode, FromDate, ToDate, IsDistributorPromotion) VALUES (@p3, @p0, @p0, '2026-01-05', '2026-02-10', 0)",
            id, "P166 Dist " + id, "P166 Item " + id, Random.Shared.Next(1000000, int.MaxValue));
        using var browser = await OpenFromMenu();
        Assert.Contains(">P166 Dist " + id + "<", browser.Html);
        // The distributor alone (every active product is listed for it, 15 a page); the export holds them all.
        Assert.Contains("<td>P166 Dist " + id + "</td>", await browser.Post("btSearch", ("ddlDistributor", id)));
        var sheet = Browser.FileText(await browser.PostForFile("btnExcel", ("ddlDistributor", id)));
        Assert.Matches("P166 Item " + id + "</td>\\s*<td[^>]*>05-Jan-2026</td>\\s*<td[^>]*>10-Feb-2026", sheet);
        // The product filter: its code goes into the query as a number (leading zeros dropped) against the text ItemId.
        Assert.Contains("<td>P166 Item " + id + "</td>", await browser.Post("btSearch", ("ddlDistributor", id), ("cboProduct", id)));
    }

    [Fact]
    public async Task AProductCodeWithLettersIsRefused()
    {
        string id = "P166X" + Random.Shared.Next(1000000, int.MaxValue);
        Run("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p0, 1)", id);
        try
        {
            using var browser = await OpenFromMenu();
            Assert.Contains("Error while fetching data.", await browser.Post("btSearch", ("cboProduct", id)));
        }
        finally { Run("DELETE FROM PItem WHERE ItemId = @p0", id); }
    }
}
