using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 260, first pages: BFTargetDashboardGraph (Dashboards 4400): the brands' targets of the user's distributors against
// their sales, month and year to date (prDashboardBFTargetGraphMTDYTD), as tables; DealerwiseSalesExits (Reports 4401):
// whether each dealer of the user sold on each day of a month (prDistributorwiseDaywiseSalesExists), shown and exported;
// LastThreeMonthAvgSaleAndStock (Reports 4402): an area's brands' sales, or stocks, of three months and their average,
// shown and exported, and no area refused.
public class Part260aTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    const string Admin = "000000000000001";

    [Fact]
    public async Task BFTargetDashboardShowsTheBrandsTargetAgainstItsSales()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), dist = NewId(), item = NewId(), brand = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@D, @N)", ("@D", dist), ("@N", "260 Dealer " + tag));
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, 'X', @U)", ("@D", dist), ("@U", Admin));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@I, 'I260', @B, @BN)", ("@I", item), ("@B", brand), ("@BN", "260 Brand " + tag));
        // This month's target of 8 of the brand, and sales of 3 and 1 today.
        Run("INSERT INTO DistributorTarget (DistributorId, BrandId, Year, Month, Quantity) SELECT @D, @B, FYear, Month, 8 FROM PDate WHERE Date = CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime)", ("@D", dist), ("@B", brand));
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@D, 'V1', CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime), @I, 3), (@D, 'V2', CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime), @I, 1)", ("@D", dist), ("@I", item));
        try
        {
            using var browser = await Browser.AdminOnScreen("40.000", "4400.000", "BFTargetDashboardGraph.aspx");
            var page = Regex.Unescape(browser.Html);
            Assert.Contains("'idGraph1','TABULAR','Brand Target Vs Achievement MTD'", page);
            Assert.Contains("'idGraph2','TABULAR','Brand Target Vs Achievement YTD'", page);
            Assert.Matches("<td[^>]*>260 Brand " + tag + " </td><td[^>]*>8[.0]* </td><td[^>]*>4[.0]* </td><td[^>]*>50[.0]* </td>", page);
        }
        finally
        {
            Run("DELETE FROM DistributorDivisionSalesman WHERE DistributorId = @D", ("@D", dist));
        }
    }

    [Fact]
    public async Task DealerwiseSalesExitsMarksTheDaysEachDealerSold()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), dist = NewId(), item = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@D, @N, @C)", ("@D", dist), ("@N", "260 Dealer " + tag), ("@C", "D260" + tag));
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, 'X', @U)", ("@D", dist), ("@U", Admin));
        // Sales on the 2nd and the 5th of March 2016.
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@D, 'V1', '2016-03-02', @I, 3), (@D, 'V2', '2016-03-05', @I, 1)", ("@D", dist), ("@I", item));
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4401.000", "DealerwiseSalesExits.aspx");
            Assert.Contains("<option value=\"2016\">2016</option>", browser.Html);
            // the dealer as its autocomplete picks it
            var page = await browser.Post("btnGenerate", ("FranchiseReport", "Day"), ("ddlMonth", "3"), ("ddlYear", "2016"), ("txt_Distributor", "260 Dealer " + tag), ("hdfDistributorid", dist));
            Assert.Contains("DEALERWISE DATA STATUS FOR Mar 2016 AS OF DATE " + DateTime.Today.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " FOR 260 Dealer " + tag, page);
            Assert.Contains("<td> Mar 2016_01 </td><td> Mar 2016_02 </td>", page);
            // no sale on the 1st (red), a sale on the 2nd, none on the 3rd and 4th, one on the 5th; 26 days from the last to the 31st
            Assert.Matches("<td align=left>D260" + tag + "</td><td align=left>260 Dealer " + tag + "</td><td align=left></td>" +
                "<td  style=background-color:red;></td><td > </td><td  style=background-color:red;></td><td  style=background-color:red;></td><td > </td>", page);
            Assert.Matches("<td >26</td><td align=left></td></tr>", page);
            Assert.Contains("260 Dealer " + tag, Browser.FileText(await browser.PostForPopupFile("btnExoprtToExcel")));
        }
        finally
        {
            Run("DELETE FROM DistributorDivisionSalesman WHERE DistributorId = @D", ("@D", dist));
        }
    }

    // A franchise name that no item has: the report runs over every division instead of failing.
    [Fact]
    public async Task DealerwiseSalesExitsRunsForAFranchiseThatNoItemHas()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString();
        using var browser = await Browser.AdminOnScreen("35.000", "4401.000", "DealerwiseSalesExits.aspx");
        var page = await browser.Post("btnGenerate", ("FranchiseReport", "Day"), ("ddlMonth", "3"), ("ddlYear", "2016"), ("txtFranchiseName", "260 Franchise " + tag));
        Assert.Contains("DEALERWISE DATA STATUS FOR Mar 2016", page);
    }

    [Fact]
    public async Task LastThreeMonthAvgSaleShowsTheAreasBrandsSalesAndStock()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), area = NewId(), dist = NewId(), item = NewId(), brand = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, @N, @A)", ("@D", dist), ("@N", "260 Dealer " + tag), ("@A", area));
        Run("INSERT INTO PItem (ItemId, Item, BrandId, BrandAlias) VALUES (@I, 'I260', @B, @BA)", ("@I", item), ("@B", brand), ("@BA", "B260" + tag));
        // The month chosen and the two before it: 6, 0 and 3 sold (and 5 a month earlier, left out); stocks of 4, then 10 and 7 (the last of the month).
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) SELECT @D, 'V' + CAST(n AS varchar(2)), DATEADD(month, -n, DATEADD(day, 1 - DAY(GETDATE()), CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime))), @I, q FROM (SELECT 0 AS n, 3 AS q UNION ALL SELECT 2, 6 UNION ALL SELECT 3, 5) x", ("@D", dist), ("@I", item));
        Run("INSERT INTO ClosingStock (DistributorId, ItemId, ClosingAsOnDate, ClosingStock) SELECT @D, @I, DATEADD(day, d, DATEADD(month, -n, DATEADD(day, 1 - DAY(GETDATE()), CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime)))), q FROM (SELECT 2 AS n, 0 AS d, 4 AS q UNION ALL SELECT 0, 0, 10 UNION ALL SELECT 0, 1, 7) x", ("@D", dist), ("@I", item));
        var month = DateTime.Today.Month.ToString();
        string Name(int back) => DateTime.Today.AddMonths(-back).ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

        using var browser = await Browser.AdminOnScreen("35.000", "4402.000", "LastThreeMonthAvgSaleAndStock.aspx");
        Assert.Contains("B260" + tag + "</option>", browser.Html);
        Assert.Matches("<option[^>]*>Select [^<]*</option>\\s*<option selected=\"selected\" value=\"" + month + "\">" + Name(0) + "</option>", browser.Html);  // this month first, and chosen
        Assert.Contains("Please select Area", await browser.Post("btnGo", ("ddlMonthYear", month), ("rdoSalesAndStock", "0")));
        var page = await browser.Post("btnGo", ("txtAreaName", "260 Area " + tag), ("txtAreaID", area), ("ddlMonthYear", month), ("rdoSalesAndStock", "0"));
        Assert.Contains("colspan = 4> Sale</td>", page);
        Assert.Contains("<td  style='padding:5px'> " + Name(2) + "</td>  <td  style='padding:5px'> " + Name(1) + "</td>  <td  style='padding:5px'> " + Name(0) + "</td>  <td  style='padding:5px'> Average</td>", page);
        Assert.Matches(">260 Dealer " + tag + "</td><td[^>]*>B260" + tag + "</td><td[^>]*>6[.0]*</td><td[^>]*>0[.0]*</td><td[^>]*>3[.0]*</td><td[^>]*>3[.0]*</td>", page);
        page = await browser.Post("btnGo", ("txtAreaName", "260 Area " + tag), ("txtAreaID", area), ("ddlMonthYear", month), ("rdoSalesAndStock", "1"));
        Assert.Contains("colspan = 4> Stock</td>", page);
        Assert.Matches(">260 Dealer " + tag + "</td><td[^>]*>B260" + tag + "</td><td[^>]*>4[.0]*</td><td[^>]*>0[.0]*</td><td[^>]*>7[.0]*</td><td[^>]*>3\\.67</td>", page);
        Assert.Contains("260 Dealer " + tag, Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1"))));
    }
}
