/*
 * Seeds a salesman, two customers, two items, Soap's monthly targets and a spread of sales
 * straight into SalesDB. Sql opens one connection per statement for this. The test then reaches
 * the report through the menu and checks the generated table and its export against figures worked
 * out from those rows. Keys come from NewId, and a tag cut from the salesman id marks every name,
 * so the test's rows can be told apart in the HTML.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 022: Target Vs Achievement Salesman Wise (Reports), a salesman's targets against his customers' sales, brand
// by brand: the month, cumulative from the financial year's start (April), and projected to its end. No page in the
// build makes salesmen's targets, customers or sales, so the test writes its own to the database stand-in.
public class Part022Tests
{
    /// <summary>
    /// Parent of the seeded salesman in OrganizationTree, so the admin's salesman list is expected
    /// to include him.
    /// </summary>
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static async Task<Browser> OpenReport()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        // The menu's answer must hold the go(...) script for the report before the page itself is
        // opened.
        Assert.Contains("go('TargetVsAchivementSalesmanWise.aspx')", await browser.Post("Btn-1220.000"));
        await browser.Open("TargetVsAchivementSalesmanWise.aspx");
        return browser;
    }

    [Fact]
    public async Task ShowsTheSalesmansTargetAgainstHisSalesBrandByBrandAndExportsIt()
    {
        string salesman = NewId(), customer = NewId(), other = NewId(), division = NewId(), brand = NewId(), brand2 = NewId(), item = NewId(), item2 = NewId();
        var tag = "P022 " + salesman.Substring(7);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", salesman, tag + " Salesman");
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
        // Both customers get the division id as their class id, but only customer is linked to the
        // salesman below, so other's 1000 must not count.
        foreach (var c in new[] { customer, other })
            Sql("INSERT INTO PCustomer (CustomerId, Party, CustomerClassId, CustomerClass, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", c, tag + " Shop", division, tag + " Class");
        Sql("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, salesman);
        foreach (var (id, brandId, name) in new[] { (item, brand, " Soap"), (item2, brand2, " Oil") })
            Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, Division, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)", id, tag + name, brandId, tag + name + " Brand", division, tag + " Division");
        // Soap's targets of 2024-2025: April 100, May 100, June 120, July 150.
        foreach (var (month, qty) in new[] { (4, 100), (5, 100), (6, 120), (7, 150) })
            Sql("INSERT INTO SalesmanTarget (UserId, ItemId, Year, Month, Quantity, TargetType) VALUES (@p0, @p1, '2024-2025', @p2, @p3, 0)", salesman, item, month, qty);
        // Soap sold to his customer: April 80, May 90, June 60 + 30, July 500 (after); a year before: April 40, June 60.
        // Oil: June 10. The other customer (not his): June 1000.
        foreach (var (itemId, c, date, qty) in new[] { (item, customer, "2024-04-10", 80), (item, customer, "2024-05-15", 90), (item, customer, "2024-06-05", 60), (item, customer, "2024-06-20", 30),
                     (item, customer, "2024-07-01", 500), (item, customer, "2023-04-12", 40), (item, customer, "2023-06-10", 60), (item2, customer, "2024-06-11", 10), (item, other, "2024-06-11", 1000) })
            Sql("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P022', @p0, @p1, @p2, @p3)", DateTime.Parse(date), c, itemId, qty);

        using var browser = await OpenReport();
        Assert.Contains($"<option value=\"{salesman}\">{tag.ToUpper()} SALESMAN</option>", browser.Html);
        // Imitates the salesman drop-down's auto-postback, which is expected to fill the brand and
        // division lists.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbUser"), ("cmbUser", salesman));
        Assert.Contains($"<option value=\"{brand}\">{tag} Soap Brand</option>", page);
        Assert.Contains($"<option value=\"{division}\">{tag} Division</option>", page);

        // Month 6 of financial year 2024-2025 is June 2024.
        page = await browser.Post("btnGenerate", ("cmbUser", salesman), ("ddlMonth", "6"), ("ddlYear", "2024-2025"));
        Assert.Contains("TARGET VS ACHIEVEMENT", page);
        // The month: target 120, achieved 90 (75%), a year before 60 (+50%); cumulative: 320, 260 (81.25%), 100 (+160%);
        // the year: target 470, 260 run over twelve months 1040 (221.28%), 210 left, 23.33 a remaining month.
        Assert.Matches(Browser.Cells("1", tag + " Oil Brand", "0.00", "10.00"), page);
        Assert.Matches(Browser.Cells("2", tag + " Soap Brand", "120.00", "90.00", "75.00", "60.00", "50.00", "320.00", "260.00", "81.25", "100.00", "160.00",
            "470.00", "260.00", "1040.00", "221.28", "210.00", "23.33"), page);
        // The grand total adds the brands: target 120 + 0, achieved 90 + 10 = 100, and 100 / 120
        // gives 83.33.
        Assert.Matches(Browser.Cells("", "GRANDTOTAL", "120.00", "100.00", "83.33"), page);

        page = await browser.Post("btnExportExcel", ("cmbUser", salesman), ("ddlMonth", "6"), ("ddlYear", "2024-2025"));
        // The export's heading joins the month abbreviation and the financial year, e.g.
        // Jun-2024-2025.
        Assert.Contains($"For {tag.ToUpper()} SALESMAN for period Jun-2024-2025", page);
        Assert.Matches(Browser.Cells("2", tag + " Soap Brand", "120.00", "90.00"), page);
    }

    [Fact]
    public async Task GenerateWithoutASalesmanAsksForOne()
    {
        using var browser = await OpenReport();
        // Nothing is posted for cmbUser, so no table is built and the validation message is shown.
        var page = await browser.Post("btnGenerate");
        Assert.Contains("Please select valid Salesman.", page);
        Assert.DoesNotContain("TARGET VS ACHIEVEMENT", page);
    }
}
