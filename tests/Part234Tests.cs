using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 234: Company Opening Stock Entry (Transactions 4213, companyopeningstockentry.aspx): a distributor of the user's
// areas, its stock of each item as on a date (its company opening-stock corrections, its purchases from the company,
// less its sales: prPostedDailyStockAndSalesDistItemCompanyPurchases), and the count typed in cases and bottles saved
// as its difference to that stock. No built page makes distributors, items, purchases or sales, so the test writes them.
public class Part234Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task UpdateSavesTheCountLessTheStockShown()
    {
        string area = NewId(), dist = NewId(), item = NewId(), tag = "P234 " + item;
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P234 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, @p1, @p2)", dist, "P234 Dist " + dist, area);
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p0, @p1, 12)", item, tag);
        // 40 bought from the company, 11 sold before the date; a sale after it does not count: 29 units, 2 cases.
        Run("INSERT INTO CompanyPurchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@p0, '2026-01-05', @p1, 36, 4);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, '2026-01-10', @p1, 11), (@p0, '2026-01-20', @p1, 5)", dist, item);
        using var browser = await Browser.AdminOnScreen("45.000", "4213.000", "companyopeningstockentry.aspx");
        Assert.Contains($"value=\"{dist}\">P234 Dist {dist}</option>", browser.Html);
        var page = await browser.Post("btnOk", ("ddlDistributor", dist), ("txtOpeningDate", "15-Jan-2026"));
        var row = Regex.Match(page, tag + "</td>.*?value=\"" + item + "\" name=\"([^\"]+)txtID\".*?value=\"([^\"]*)\" name=\"[^\"]+txtOldStock\"", RegexOptions.Singleline);
        Assert.True(row.Success, page);
        Assert.Matches(@"^2 Cases \(29(\.0+)?\)$", row.Groups[2].Value);
        page = await browser.Post("btnUpdate", (row.Groups[1].Value + "txtCases", "3"), (row.Groups[1].Value + "txtBottles", "5"));
        Assert.Contains("Updated Successful", page);
        Assert.Equal(12m, Convert.ToDecimal(Run("SELECT Stock FROM CompanyOpeningStock WHERE DistributorId = @p0 AND ItemId = @p1 AND Date = '2026-01-15'", dist, item)));
        page = await browser.Post("btnOk", ("ddlDistributor", dist), ("txtOpeningDate", "15-Jan-2026"));
        Assert.Matches(new Regex(tag + "</td>.*?value=\"3 Cases \\(41(\\.0+)?\\)\" name=\"[^\"]+txtOldStock\"", RegexOptions.Singleline), page);
    }

    [Fact]
    public async Task ASecondUpdateClickDoesNotSaveTheDifferenceAgain()
    {
        string area = NewId(), dist = NewId(), item = NewId(), tag = "P234 " + item;
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P234 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, @p1, @p2)", dist, "P234 Dist " + dist, area);
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p0, @p1, 12)", item, tag);
        using var browser = await Browser.AdminOnScreen("45.000", "4213.000", "companyopeningstockentry.aspx");
        var page = await browser.Post("btnOk", ("ddlDistributor", dist), ("txtOpeningDate", "15-Jan-2026"));
        var row = Regex.Match(page, tag + "</td>.*?value=\"" + item + "\" name=\"([^\"]+)txtID\"", RegexOptions.Singleline);
        Assert.True(row.Success, page);
        await browser.Post("btnUpdate", (row.Groups[1].Value + "txtCases", "1"));
        // Clicked again as the page now stands: the count of 12 is the stock already, nothing more is saved.
        await browser.Post("btnUpdate");
        Assert.Equal(12m, Convert.ToDecimal(Run("SELECT SUM(Stock) FROM CompanyOpeningStock WHERE DistributorId = @p0 AND ItemId = @p1", dist, item)));
    }
}
