using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 321's Stock And Sales Analysis (Reports 5084, ReportTransactionTrans): Generate, through
// prStockAndSales_UsingTransTable, in 029's report viewer (Test.aspx?ID=).
public class Part321StockAndSalesTests
{
    const string Admin = "000000000000001";
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A distributor of the admin's bought 50 and sold 10 of an item of a new division in January 2008, bought 20 and sold 15
    // in February and sold 99 in March; an item of another division bought 70 in February. February, by division, filtered
    // to the first: opening 40, purchase 20, sales 15, closing 45; the other division is left out.
    [Fact]
    public async Task StockAndSalesAnalysisShowsOpeningPurchaseSalesAndClosingByDivision()
    {
        string dist = Id15(), item = Id15(), other = Id15(), division = Id15(), division2 = Id15(), tag = dist[^6..];
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p2, @p3);" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p2, 'DIVISION', @p6, @p6), (@p8, 'DIVISION', @p9, @p9);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p4, @p5, @p2, @p6), (@p7, @p5, @p8, @p9);" +
            "INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2008-01-05', @p4, 50, 0), (@p0, '2008-02-10', @p4, 18, 2), (@p0, '2008-02-10', @p7, 70, 0);" +
            "INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, '2008-01-10', @p4, 10, 0), (@p0, '2008-02-15', @p4, 15, 0), (@p0, '2008-03-05', @p4, 99, 0)",
            dist, "321S Dist " + tag, division, Admin, item, "321S Item " + tag, "321S Division " + tag, other, division2, "321S Other " + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "5084.000", "ReportTransactionTrans.aspx");
            await browser.Post("btnAddRows", ("lstGroup", "DIVISION"));
            Assert.Contains(">321S Division " + tag + "</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "DIVISION")));
            await browser.Post("btnAddCriteria", ("ddlCriteria", "DIVISION"), ("ddlValue", division));
            var page = await browser.Post("btnGenrate", ("cmbOption", "From Date - To Date"), ("txtFromDate", "01-Feb-2008"), ("txtToDate", "29-Feb-2008"),
                ("rdoRowCol", "0"), ("ddlCriteria", "DIVISION"));
            var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
            Assert.NotEqual("", id);
            page = await browser.Open("Test.aspx?ID=" + id);
            Assert.Matches("<td[^>]*>321S Division " + tag + "</td><td[^>]*>40(\\.0+)?</td><td[^>]*>20(\\.0+)?</td><td[^>]*>15(\\.0+)?</td><td[^>]*>45(\\.0+)?</td>", page);
            Assert.DoesNotContain("321S Other " + tag, page);
            Assert.DoesNotContain("SALES VALUE", page);
        }
        finally
        {
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM Purchases WHERE DistributorId = @p0; DELETE FROM PItem WHERE ItemId IN (@p1, @p2);" +
                " DELETE FROM SubGroupMaster WHERE Id IN (@p3, @p4); DELETE FROM DistributorDivisionSalesman WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0",
                dist, item, other, division, division2);
        }
    }

    // The item type chosen at log in (Division Selection) and a branch as the filter (offered here as the site's setup
    // may offer it: a GroupApplicability row for the test's time): the branch's distributor's February, opening 0,
    // purchase 20, sales 15, closing 5; another branch's distributor and another item type's item are left out.
    [Fact]
    public async Task StockAndSalesAnalysisFiltersTheItemTypeChosenAtLogInByBranch()
    {
        string dist = Id15(), other = Id15(), item = Id15(), item2 = Id15(), type = Id15(), division = Id15(), branch = Id15(), tag = dist[^6..];
        Sql("INSERT INTO GroupApplicability (Applicable, GroupId) VALUES ('ITEM', 'BRANCH');" +
            "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p2, 'ITEMTYPE', @p6, @p6), (@p3, 'DIVISION', @p7, @p7), (@p4, 'BRANCH', @p8, @p8);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, IsActive, BranchId) VALUES (@p0, @p0, 1, @p4), (@p1, @p1, 1, @p9);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p3, @p10), (@p1, @p3, @p10);" +
            "INSERT INTO PItem (ItemId, Item, ItemTypeId, DivisionId, Division) VALUES (@p5, @p5, @p2, @p3, @p7), (@p11, @p11, @p9, @p3, @p7);" +
            "INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2008-02-10', @p5, 20, 0), (@p1, '2008-02-10', @p5, 70, 0), (@p0, '2008-02-10', @p11, 9, 0);" +
            "INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, '2008-02-15', @p5, 15, 0)",
            dist, other, type, division, branch, item, "321W Type " + tag, "321W Division " + tag, "321W Branch " + tag, Id15(), Admin, item2);
        try
        {
            using var browser = await Browser.AdminOnMenu();
            await browser.Post("MenuBtn-60.000");
            Assert.Contains("go('DivisionSelection.aspx')", await browser.Post("Btn-4650.000"));
            await browser.Open("DivisionSelection.aspx");
            // The item type is kept in the session; the welcome page it then goes on to fails for a user with no favourite
            // report (NewWelcomeFavourite, left as it is here).
            try { await browser.Post("btnLogin", ("ddlItemType", type)); } catch (Exception e) when (e.Message.Contains("NewWelcomeFavourite")) { }
            await browser.Open("Menu.aspx");
            await browser.Post("MenuBtn-35.000");
            Assert.Contains("go('ReportTransactionTrans.aspx')", await browser.Post("Btn-5084.000"));
            await browser.Open("ReportTransactionTrans.aspx");
            await browser.Post("btnAddRows", ("lstGroup", "DIVISION"));
            Assert.Contains(">321W Branch " + tag + "</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "BRANCH")));
            await browser.Post("btnAddCriteria", ("ddlCriteria", "BRANCH"), ("ddlValue", branch));
            var page = await browser.Post("btnGenrate", ("cmbOption", "From Date - To Date"), ("txtFromDate", "01-Feb-2008"), ("txtToDate", "29-Feb-2008"),
                ("rdoRowCol", "0"), ("ddlCriteria", "BRANCH"));
            var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
            Assert.NotEqual("", id);
            Assert.Matches("<td[^>]*>321W Division " + tag + "</td><td[^>]*>0(\\.0+)?</td><td[^>]*>20(\\.0+)?</td><td[^>]*>15(\\.0+)?</td><td[^>]*>5(\\.0+)?</td>", await browser.Open("Test.aspx?ID=" + id));
        }
        finally
        {
            Sql("DELETE FROM GroupApplicability WHERE Applicable = 'ITEM' AND GroupId = 'BRANCH'; DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM Purchases WHERE DistributorId IN (@p0, @p1);" +
                " DELETE FROM PItem WHERE ItemId IN (@p2, @p3); DELETE FROM SubGroupMaster WHERE Id IN (@p4, @p5, @p6); DELETE FROM DistributorDivisionSalesman WHERE DistributorId IN (@p0, @p1);" +
                " DELETE FROM PDistributor WHERE DistributorId IN (@p0, @p1)", dist, other, item, item2, type, division, branch);
        }
    }
}
