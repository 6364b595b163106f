using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 029: Test.aspx (pridaTia.Test), the report viewer that the analysis screens (Sales, Stock, Purchase,
// WOD analysis, Order Fulfilment) open as Test.aspx?ID=<their report's key> once they have put the report's
// query and headings in the session (Part188Tests goes that way from 188's Sales Analysis Metro); what the
// viewer checks for itself is that the user is logged in.
public class Part029Tests
{
    [Fact]
    public async Task ViewerSendsAVisitorWhoIsNotLoggedInToTheLogin()
    {
        using var browser = new Browser();
        var page = await browser.Open("Test.aspx?ID=P029");
        Assert.EndsWith("/DynamicLogin.html", browser.Url.AbsolutePath);
        Assert.Contains("Login.aspx", page);
    }

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // The Sales Analysis screen hands its data set over once; the viewer opened again (a refresh) shows the same report.
    [Fact]
    public async Task ViewerOpenedAgainShowsTheSameReport()
    {
        string dist = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), soap = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), tag = dist.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "029 Dist " + tag);
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P029', '000000000000001')", dist);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", soap, "029 Soap " + tag);
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, 'P029', @p1, @p2, 12, 0)", dist, DateTime.Today, soap);

        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('SalesAnalysisMetro.aspx')", await browser.Post("Btn-2880.000"));
        await browser.Open("SalesAnalysisMetro.aspx");
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "ITEM"));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "ITEM"), ("ddlValue", soap));
        var id = Regex.Match(await browser.Post("btnGenrate", ("ddlCriteria", "ITEM")), @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.Matches(Browser.Cells("029 Soap " + tag, "12.000", "12.000"), await browser.Open("Test.aspx?ID=" + id));
        Assert.Matches(Browser.Cells("029 Soap " + tag, "12.000", "12.000"), await browser.Open("Test.aspx?ID=" + id));
    }
}
