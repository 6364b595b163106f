using System;
using System.Text.RegularExpressions;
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
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('WeeklyPlanning.aspx')", await browser.Post("Btn-1830.000"));
        await browser.Open("WeeklyPlanning.aspx");
        return browser;
    }

    // A salesman with two active shops and a brand; Shop A's party projection of June 2024 as the popup writes it.
    static (string Salesman, string Brand, string Tag, string C1, string C2) MakeSalesman()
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
        Sql("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, ItemId, TargetType) VALUES (@p0, @p1, '2024', 6, 40, @p2, 3)", c1, brand, item);
        // Shop B's sales: April and May 2023 (50 + 30), June 2023 (20), April and May 2024 (60 + 40).
        foreach (var (date, qty) in new[] { ("2023-04-10", 50), ("2023-05-10", 30), ("2023-06-10", 20), ("2024-04-10", 60), ("2024-05-10", 40) })
            Sql("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P083', @p0, @p1, @p2, @p3)", DateTime.Parse(date), c2, item, qty);
        return (salesman, brand, tag, c1, c2);
    }

    static readonly (string, string)[] June2024 = { ("ddlMonth", "6"), ("ddlYear", "2024") };

    // Picks the salesman, his brand and June 2024 and saves the weeks 10, 20, 30, 40.
    static async Task<string> SavePlan(Browser browser, string salesman, string brand)
    {
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), June2024[0], June2024[1]);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1]);
        return await browser.Post("btnSave", ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1],
            ("txtWeek1", "10"), ("txtWeek2", "20"), ("txtWeek3", "30"), ("txtWeek4", "40"));
    }

    [Fact]
    public async Task SavesTheWeeksOfABrandsMonthAndListsTheSalesmansCustomersWithTheirProjections()
    {
        var (salesman, brand, tag, c1, c2) = MakeSalesman();
        using var browser = await OpenPage();
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        Assert.Contains("<option value=\"2024\">2024</option>", browser.Html);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), June2024[0], June2024[1]);
        Assert.Contains($"<option value=\"{brand}\">{tag} Soap</option>", page);

        page = await SavePlan(browser, salesman, brand);
        Assert.Contains("name=\"btnEdit\"", page);
        Assert.DoesNotContain("name=\"btnSave\"", page);

        // Fetch lists his active customers with their projections of the brand's month (none: 0).
        page = await browser.Post("btnFetch");
        Assert.Matches($"<td>{c1}</td>\\s*<td>\\s*<a[^>]*>{tag} Shop A</a>\\s*</td>\\s*<td>40[.0]*</td>", page);
        Assert.Matches($"<td>{c2}</td>\\s*<td>\\s*<a[^>]*>{tag} Shop B</a>\\s*</td>\\s*<td>0[.0]*</td>", page);

        // The plan is kept: choosing the same salesman, brand and month again shows its weeks, to update.
        using var again = await OpenPage();
        await again.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), June2024[0], June2024[1]);
        page = await again.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1]);
        Assert.Contains("value=\"10\" name=\"txtWeek1\"", page);
        Assert.Contains("value=\"40\" name=\"txtWeek4\"", page);
        Assert.Contains("name=\"btnSave\" value=\"Update\"", page);
    }

    // A customer's link opens the projection popup (InsertCustomerProjection) with his sales of the brand around the
    // month; its save writes his party projection (CustomerTarget type 3), which Fetch then lists.
    [Fact]
    public async Task ACustomersProjectionIsEnteredInItsPopup()
    {
        var (salesman, brand, tag, c1, c2) = MakeSalesman();
        using var browser = await OpenPage();
        await SavePlan(browser, salesman, brand);
        var page = await browser.Post("btnFetch");
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>" + tag + " Shop B<").Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        var url = Regex.Unescape(Regex.Match(page, "mywin.location.href='([^']*)'").Groups[1].Value);
        Assert.StartsWith("InsertCustomerProjection.aspx?id=" + c2, url);

        using var popup = new Browser();
        await popup.Open("Login.aspx");
        await popup.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        page = await popup.Open(url);
        // Financial year from April: last year's April-May 80 (40 a month), this year's 100 (50), 25% up; June 2023 20, May 2024 40.
        Assert.Contains("Projection For: " + tag + " Shop B", page);
        foreach (var (box, value) in new[] { ("txtLYTDSale", "80"), ("txtLYTDAvg", "40"), ("txtYTDSale", "100"), ("txtYTDAvg", "50"), ("txtGrowth", "25"), ("txtLYTMSale", "20"), ("txtTYLMSale", "40") })
            Assert.Matches("value=\"" + value + "(\\.0*)?\" name=\"" + box + "\"", page);
        // 50 in June: (100 + 50) against (80 + 20) is 50% up.
        page = await popup.Post("__EVENTARGUMENT", ("__EVENTTARGET", "txtProjection"), ("txtProjection", "50"));
        Assert.Matches("value=\"50(\\.0*)?\" name=\"txtEstimatedGrouth\"", page);
        Assert.Contains("self.window.close()", await popup.Post("btnSave", ("txtProjection", "50")));

        page = await browser.Post("btnFetch");
        Assert.Matches($"<td>{c2}</td>\\s*<td>\\s*<a[^>]*>{tag} Shop B</a>\\s*</td>\\s*<td>50[.0]*</td>", page);
    }

    // A plan saved earlier, opened in a new session: a customer's popup is given the plan's date, June's last day.
    [Fact]
    public async Task ACustomersPopupOfAnEarlierPlanGetsThePlansDate()
    {
        var (salesman, brand, tag, c1, c2) = MakeSalesman();
        using (var first = await OpenPage()) await SavePlan(first, salesman, brand);
        using var browser = await OpenPage();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), June2024[0], June2024[1]);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1]);
        var page = await browser.Post("btnFetch");
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>" + tag + " Shop B<").Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.EndsWith("&Date= 2024-06-30", Regex.Unescape(Regex.Match(page, "mywin.location.href='([^']*)'").Groups[1].Value));
    }

    [Fact]
    public async Task SaveWithoutASalesmanAndBrandIsRefused()
    {
        using var browser = await OpenPage();
        var page = await browser.Post("btnSave", ("txtWeek1", "25"), ("txtWeek2", "25"), ("txtWeek3", "25"), ("txtWeek4", "25"));
        Assert.Contains("Brand,Salesman,Month or Year are not selected", page);
        Assert.Contains("name=\"btnSave\"", page);
    }

    // A week left empty: nothing is saved, and the page says so.
    [Fact]
    public async Task SaveWithAnEmptyWeekSaysThePlanWasNotSaved()
    {
        var (salesman, brand, _, _, _) = MakeSalesman();
        using var browser = await OpenPage();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", salesman), June2024[0], June2024[1]);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1]);
        var page = await browser.Post("btnSave", ("ddlTSE", salesman), ("ddlBrand", brand), June2024[0], June2024[1],
            ("txtWeek1", "10"), ("txtWeek2", ""), ("txtWeek3", "30"), ("txtWeek4", "40"));
        Assert.Contains("The plan could not be saved.", page);
    }
}
