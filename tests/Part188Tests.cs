/*
 * Drives the Sales Analysis screen from end to end. The test writes its own distributor, two items
 * and four sales rows straight into SQL Server, then reaches the screen through the admin's menu.
 * It builds a report with items as rows, months as columns and one item as the criterion, then
 * follows the generated link to the viewer. The viewer page and its Excel, data and text exports
 * must all show only that item's total for this month. A second test checks that Generate is
 * refused when no rows or columns have been added.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 188: the Sales Analysis screen (SalesAnalysisMetro, Reports) and the report viewer it opens, 029's Test.aspx.
// No page in the build makes distributors, items or sales, so the test writes its own to the database stand-in.
public class Part188Tests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// Gives a random number from 1000000 up to int.MaxValue - 1, zero-padded to 15 characters,
    /// e.g. 1234567 gives "000000001234567"; ids are random but are not checked for uniqueness.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        // AddWithValue infers each parameter's SQL type from its .NET value, so DateTime arguments
        // reach VoucherDate as dates.
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Reaches the screen the way a user does: menu group 35.000, then tile 2880.000, whose answer
    /// must call go() for SalesAnalysisMetro.aspx before that page is opened.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('SalesAnalysisMetro.aspx')", await browser.Post("Btn-2880.000"));
        await browser.Open("SalesAnalysisMetro.aspx");
        return browser;
    }

    [Fact]
    public async Task ItemsByMonthOfOneItemOpenInTheViewerAndExportAsText()
    {
        // tag is the last eight digits of the 15-character distributor id; it goes into every name
        // so the asserts match only this run's rows.
        string dist = NewId(), soap = NewId(), salt = NewId(), tag = dist.Substring(7);
        var today = DateTime.Today;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "188 Dist " + tag);
        // Allots the distributor to the admin in DistributorDivisionSalesman, under division
        // 'P188'.
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P188', @p1)", dist, Admin);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", soap, "188 Soap " + tag);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", salt, "188 Salt " + tag);
        // This month 10 + 5 of the soap and 7 of the salt; 40 of the soap a year before (outside the month).
        foreach (var (date, item, qty) in new[] { (today, soap, 10), (today, soap, 5), (today, salt, 7), (today.AddYears(-1), soap, 40) })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, 'P188', @p1, @p2, @p3, 0)", dist, date, item, qty);

        using var browser = await FromTheMenu();
        Assert.Contains("<option value=\"ITEM\">Item</option>", browser.Html);
        Assert.Contains("Invoice Date", browser.Html);
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        // Posts ddlCriteria as the event target, as its automatic postback would, before
        // btnAddCriteria picks the soap from ddlValue.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "ITEM"));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "ITEM"), ("ddlValue", soap));
        var page = await browser.Post("btnGenrate", ("ddlCriteria", "ITEM"));
        // The generated page carries a Test.aspx?ID=… link; its ID is captured and must not be
        // empty.
        var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);

        page = await browser.Open("Test.aspx?ID=" + id);
        // Uses the invariant culture so "MMM" always gives the English month abbreviation, e.g.
        // "Mar-2031".
        var month = today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Contains(month, page);
        // 10 + 5 = 15 of the soap falls in this month; last year's 40 is outside it and the salt
        // is left out by the criterion, so the item row and GRANDTOTAL both show 15.000.
        Assert.Matches(Browser.Cells("188 Soap " + tag, "15.000", "15.000"), page);
        Assert.Matches(Browser.Cells("GRANDTOTAL", "15.000", "15.000"), page);
        Assert.DoesNotContain("188 Salt " + tag, page);

        // Export (as Excel) and Export Data write the report beside the page and open it.
        var file = Regex.Match(await browser.Post("btnExcel", ("cmbFormat", "Excel")), @"window\.open\('([^']*_SalesAnalysis_[^']*\.xls)'").Groups[1].Value;
        Assert.Matches(Browser.Cells("188 Soap " + tag, "15.000", "15.000"), System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        // Export Data's file name is 32 lowercase hex characters followed by
        // "_Sales_Analysis.xls".
        file = Regex.Match(await browser.Post("btnDSExport"), @"window\.open\('([0-9a-f]{32}_Sales_Analysis\.xls)'").Groups[1].Value;
        Assert.Matches(Browser.Cells("188 Soap " + tag, "15.000", "15.000"), System.Text.Encoding.UTF8.GetString(await browser.Download(file)));

        var text = await browser.Post("btnText");
        Assert.Contains("188 Soap " + tag, text);
        // The text export must not begin with markup, so it is plain text rather than an HTML
        // page.
        Assert.DoesNotMatch(@"^\s*<", text);
    }

    [Fact]
    public async Task GenerateWithoutRowsAndColumnsIsRefused()
    {
        using var browser = await FromTheMenu();
        Assert.Contains("Please add single entry in Rows & Columns Listbox.", await browser.Post("btnGenrate"));
    }
}
