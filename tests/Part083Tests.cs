using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 083: Weekly Planning (Transactions, 1830), a salesman's share of a brand's month in each of its four weeks
// (BrandMonthWeekProjection), and the list of his customers with their party projections (CustomerTarget type 3).
// No page in the build makes salesmen, customers or items, so the test writes its own to the database stand-in.
public class Part083Tests
{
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

    static async Task<Browser> OpenPage()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('WeeklyPlanning.aspx')", await browser.Post("Btn-1830.000"));
        await browser.Open("WeeklyPlanning.aspx");
        return browser;
    }

    [Fact]
    public async Task SavesTheWeeksOfABrandsMonthAndListsTheSalesmansCustomersWithTheirProjections()
    {
        string salesman = NewId(), division = NewId(), brand = NewId(), item = NewId(), c1 = NewId(), c2 = NewId();
        var tag = "p083 " + salesman.Substring(8);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", salesman, tag + " Salesman");
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, BrandSequence, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, 1, 1)", item, tag + " Soap 1kg", brand, tag + " Soap", division);
        foreach (var (c, name) in new[] { (c1, " Shop A"), (c2, " Shop B") })
        {
            Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", c, tag + name);
            Sql("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, Salesman, ParentIdList) VALUES (@p0, @p1, @p2, @p3, @p4)", c, division, salesman, tag + " Salesman", Admin + "," + salesman);
        }
        // Shop A's party projection of June 2024, as the projection popup writes it.
        Sql("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, ItemId, TargetType) VALUES (@p0, @p1, '2024', 6, 40, @p2, 3)", c1, brand, item);

        using var browser = await OpenPage();
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        Assert.Contains("<option value=\"2024\">2024</option>", browser.Html);
        (string, string)[] month = { ("ddlMonth", "6"), ("ddlYear", "2024") };
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), month[0], month[1]);
        Assert.Contains($"<option value=\"{brand}\">{tag} Soap</option>", page);

        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), month[0], month[1]);
        page = await browser.Post("btnSave", ("ddlTSE", salesman), ("ddlBrand", brand), month[0], month[1],
            ("txtWeek1", "10"), ("txtWeek2", "20"), ("txtWeek3", "30"), ("txtWeek4", "40"));
        Assert.Contains("name=\"btnEdit\"", page);
        Assert.DoesNotContain("name=\"btnSave\"", page);

        // Fetch lists his active customers with their projections of the brand's month (none: 0).
        page = await browser.Post("btnFetch");
        Assert.Matches($"<td>{c1}</td>\\s*<td>\\s*<a[^>]*>{tag} Shop A</a>\\s*</td>\\s*<td>40[.0]*</td>", page);
        Assert.Matches($"<td>{c2}</td>\\s*<td>\\s*<a[^>]*>{tag} Shop B</a>\\s*</td>\\s*<td>0[.0]*</td>", page);

        // The plan is kept: choosing the same salesman, brand and month again shows its weeks, to update.
        using var again = await OpenPage();
        await again.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), month[0], month[1]);
        page = await again.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), month[0], month[1]);
        Assert.Contains("value=\"10\" name=\"txtWeek1\"", page);
        Assert.Contains("value=\"40\" name=\"txtWeek4\"", page);
        Assert.Contains("name=\"btnSave\" value=\"Update\"", page);
    }

    [Fact]
    public async Task SaveWithoutASalesmanAndBrandIsRefused()
    {
        using var browser = await OpenPage();
        var page = await browser.Post("btnSave", ("txtWeek1", "25"), ("txtWeek2", "25"), ("txtWeek3", "25"), ("txtWeek4", "25"));
        Assert.Contains("Brand,Salesman,Month or Year are not selected", page);
        Assert.Contains("name=\"btnSave\"", page);
    }
}
