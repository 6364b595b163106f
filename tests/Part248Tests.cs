/*
 * Seeds an area mapped to the admin, an active distributor in it, an item and two sales a month
 * apart, then drives the Depletion Data Dump screen through the shared browser helper. A January
 * range must show only the January line with its value, and the CSV export must carry the same
 * voucher. A blank from-date must be refused. Random ids and a random tag keep each run's rows
 * apart, since nothing is deleted afterwards.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 248: Depletion Data Dump (Reports 4260): the sale lines of the distributors chosen from the admin's areas between
// two dates, through prDepletionDataDumpDetails, with the CSV export. The area, distributor and sales are made here.
public class Part248Tests
{
    const string Admin = "000000000000001";
    /// <summary>
    /// Draws a number from 1,000,000 up to int.MaxValue - 1 and left-pads it with zeros to 15
    /// characters, so 1234567 becomes 000000001234567, the same 15-character form as Admin.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task TheDumpListsTheChosenDistributorsSalesOfTheDates()
    {
        string area = Id15(), dist = Id15(), item = Id15(), tag = Random.Shared.Next(1000000, 9999999).ToString();
        // The area is its own parent and the admin is mapped to it, which puts the distributor in
        // the screen's list; IN-2 is dated February.
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, ERPCode, IsActive) VALUES (@p2, @p3, @p0, 'E248', 1);" +
            " INSERT INTO PItem (ItemId, Item) VALUES (@p4, '248 Soap');" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES" +
            " (@p2, 'IN-1', '2020-01-15', @p4, 12, 2.5), (@p2, 'IN-2', '2020-02-15', @p4, 99, 1)",
            area, Admin, dist, "248 Dist " + tag, item);

        using var browser = await Browser.AdminOnScreen("35.000", "4260.000", "DepletionDataDump.aspx");
        Assert.Contains(">248 Dist " + tag + " (E248)</option>", browser.Html);
        var page = await browser.Post("btnGo", ("lstDistributor", dist), ("txtFromDate", "01-Jan-2020"), ("txtToDate", "31-Jan-2020"));
        Assert.Contains("<td>248 Dist " + tag + "</td><td>E248</td><td>IN-1</td><td>15/01/2020 00:00:00</td>", page);
        // The value 30.00 is the sale quantity times PriceToStockiest: 12 × 2.5.
        Assert.Contains("<td>248 Soap</td><td>12.000</td><td>0.000</td><td>30.00</td>", page);
        // IN-2, dated 15 February, lies after the 31-Jan to-date, so it must be left out.
        Assert.DoesNotContain("IN-2", page);
        var csv = Browser.FileText(await browser.PostForPopupFile("btnCSV"));
        Assert.Contains("\"IN-1\",\"15/01/2020 00:00:00\"", csv);

        // Only the from-date is blank here, and that alone is refused with a message.
        var empty = await browser.Post("btnGo", ("lstDistributor", dist), ("txtFromDate", ""), ("txtToDate", "31-Jan-2020"));
        Assert.Contains("Please select date", empty);
    }
}
