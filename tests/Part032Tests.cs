using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 032: Distributor Target (Transactions), a distributor's targets of a financial year brand by brand (the
// TARGETTYPE setting), month by month from the first month of the financial year, with their totals; and
// ErrorMessage, the page that the report viewer (029's Test.aspx) transfers to with a failed query's message.
// No page in the build makes distributors, brands or targets, so the test writes its own to the database stand-in.
public class Part032Tests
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

    [Fact]
    public async Task DistributorTargetShowsTheBrandsTargetsMonthByMonthWithTheirTotals()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), tag = "0032 " + area.Substring(7);
        var today = DateTime.Today;
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        string year = start + "-" + (start + 1);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1)", brand, tag + " Brand");
        // SNOP (2): April 120, May 30; AOP (3): April 500, not shown under SNOP.
        foreach (var (month, qty, type) in new[] { (4, 120, 2), (5, 30, 2), (4, 500, 3) })
            Sql("INSERT INTO DistributorTarget (DistributorId, BrandId, Year, Month, Quantity, Date, TargetType) VALUES (@p0, @p1, @p2, @p3, @p4, GETDATE(), @p5)", dist, brand, year, month, qty, type);

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('DistributorTarget.aspx')", await browser.Post("Btn-1320.000"));
        var page = await browser.Open("DistributorTarget.aspx");
        Assert.Matches($"<option (selected=\"selected\" )?value=\"{dist}\">{tag} Dist</option>", page);
        Assert.Contains($"<option selected=\"selected\" value=\"{year}\">{year}</option>", page);

        page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("cmbYear", year), ("ddlType", "2"));
        Assert.Contains("<td>Brand Name </td><td>Apr</td><td>May</td>", page);
        Assert.Matches(@">Target</a>\s*</td>" + Browser.Cells(tag + " Brand", "120", "30", "&nbsp;") + ".*" + Browser.Cells("150"), page);
        Assert.Matches(Browser.Cells("Total Target", "120", "30", "0"), page);
    }

    [Fact]
    public async Task ErrorMessageOpensWithNoMessageWhenNoneWasLeft()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        var page = await browser.Open("ErrorMessage.aspx");
        Assert.Contains("<span id=\"lblErrorDetails\"></span>", page);
    }
}
