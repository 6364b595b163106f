/*
 * Seeds its own distributor, customer, two items and four sales rows with direct SQL, then drives
 * the Sales Analysis screen through the Browser helper. The first test picks Item for rows and
 * Month for columns, narrows the criteria to one item and generates the report. It reads the
 * viewer ID from the returned page, exports to Excel and CSV, and then opens the viewer by that
 * ID. The posts must run in this order, because later posts do not resend the rows, columns or
 * criteria chosen by earlier ones. The second test checks that generating with nothing chosen is
 * refused.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 240: the Sales Analysis screen (pridaTia.SalesAnalysis, Reports) and the report viewer it opens, 029's Test.aspx.
// No page in the build makes distributors, items or sales, so the test writes its own to the database stand-in.
public class Part240Tests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// A random number from 1000000 up to int.MaxValue, padded with leading zeros to 15 characters,
    /// so 1234567 becomes "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        // Falls back to port 1433 when SQL_PORT is not set.
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    [Fact]
    public async Task ItemsByMonthOfOneItemOpenInTheViewerAndExport()
    {
        // tag is the last 8 characters of the 15-character distributor id. It makes the seeded
        // names unique to this run, so the assertions cannot match rows left by earlier runs.
        string dist = NewId(), shop = NewId(), soap = NewId(), salt = NewId(), tag = dist.Substring(7);
        var today = DateTime.Today;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "240 Dist " + tag);
        // Links the new distributor to the Admin user id under division 'P240'.
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P240', @p1)", dist, Admin);
        // The page asks for active customers' sales by default (ACTIVE : True).
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", shop, "240 Shop " + tag);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", soap, "240 Soap " + tag);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", salt, "240 Salt " + tag);
        // This month 10 + 5 of the soap and 7 of the salt; 40 of the soap a year before (outside the month).
        foreach (var (date, item, qty) in new[] { (today, soap, 10), (today, soap, 5), (today, salt, 7), (today.AddYears(-1), soap, 40) })
            Sql("INSERT INTO Sales (DistributorId, CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, 'P240', @p2, @p3, @p4, 0)", dist, shop, date, item, qty);

        using var browser = await Browser.AdminOnScreen("35.000", "4240.000", "SalesAnalysis.aspx");
        Assert.Contains("<option value=\"ITEM\">Item</option>", browser.Html);
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        // Posting __EVENTTARGET as ddlCriteria imitates the dropdown's postback. The reply must
        // already list the new soap among the values that can be chosen.
        Assert.Contains("240 Soap " + tag, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "ITEM")));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "ITEM"), ("ddlValue", soap));
        var page = await browser.Post("btnGenrate", ("ddlCriteria", "ITEM"));
        // If the page has no viewer link, Groups[1].Value is "", which the next assertion rejects.
        var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);

        // Back on the criteria, Export To Excel and Export To CSV write the same report beside the page and open it.
        await browser.Post("btnBack");
        // Export choice "2" gives the .xls file and "3" gives the .csv file. The page answers with
        // a window.open call, and the file path is taken from it.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExport"), ("ddlExport", "2"), ("ddlCriteria", "ITEM"));
        var xls = Regex.Match(page, @"window\.open\('([^']*_SalesAnalysis_[^']*\.xls)'").Groups[1].Value;
        Assert.NotEqual("", xls);
        // The soap row reads 15.000 twice: 10 + 5 sold this month, and the same total in the next
        // cell. The 40 sold a year before counts in neither.
        Assert.Matches(Browser.Cells("240 Soap " + tag, "15.000", "15.000"), System.Text.Encoding.UTF8.GetString(await browser.Download(xls)));
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExport"), ("ddlExport", "3"), ("ddlCriteria", "ITEM"));
        var file = Regex.Match(page, @"window\.open\('([^']*_SalesAnalysis_[^']*\.csv)'").Groups[1].Value;
        Assert.NotEqual("", file);
        var csv = System.Text.Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains("240 Soap " + tag + ",15.000,15.000", csv);
        // The salt is absent because the criteria keep only the soap.
        Assert.DoesNotContain("240 Salt " + tag, csv);

        page = await browser.Open("Test.aspx?ID=" + id);
        // The invariant culture keeps the month abbreviation in English whatever culture the test
        // machine uses.
        Assert.Contains(today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture), page);
        Assert.Matches(Browser.Cells("240 Soap " + tag, "15.000", "15.000"), page);
        Assert.DoesNotContain("240 Salt " + tag, page);
    }

    [Fact]
    public async Task GenerateWithoutRowsAndColumnsIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4240.000", "SalesAnalysis.aspx");
        // A fresh browser has chosen no rows or columns, so generating at once must give the
        // refusal.
        Assert.Contains("Please add single entry in Rows & Columns Listbox.", await browser.Post("btnGenrate"));
    }
}
