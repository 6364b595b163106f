using System;
using System.Threading.Tasks;
using Xunit;

// Part 238: Post Link (pridaTia.PostLink, Linking 4223): the customer links changed since the last run posted to the
// distributors' sales (prPostLink). The test makes a changed link and a sale of its customer code.
public class Part238Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task PostLinkGivesTheSalesOfALinkedCodeItsCustomer()
    {
        string dist = NewId(), customer = NewId(), code = "C238" + dist.Substring(8);
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId, IsLinkUpdated) VALUES (@p0, @p1, 'P238 Outlet', @p2, 1)", dist, code, customer);
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, SaleQuantity) VALUES (@p0, 'V238', '2026-01-05', @p1, 4)", dist, code);
        using var browser = await Browser.AdminOnScreen("20.000", "4223.000", "PostLink.aspx");
        Assert.Contains("Post Link Completed Succesfully.", await browser.Post("btnPostLink"));
        Assert.Equal(customer, Run("SELECT CustomerId FROM Sales WHERE DistributorId = @p0 AND CustomerCode = @p1", dist, code));
        Assert.Equal(false, Run("SELECT IsLinkUpdated FROM CustomerLink WHERE DistributorId = @p0", dist));
        Assert.Equal("0", Run("SELECT Name FROM Settings WHERE Id = 'CustomerLinkingInProcess'"));
    }
}
