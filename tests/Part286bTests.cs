using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 286, second half: Target Vs Achievement Brandwise (Reports) and Update Sales Additional Details (Transactions).
// No page in the build makes salesmen's targets, customers, sales or their additional details, so the tests write
// their own to the database stand-in.
public class Part286bTests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Cells(params string[] values) => string.Join("", Array.ConvertAll(values, v => "<td[^>]*>\\s*" + Regex.Escape(v) + "\\s*</td>"));

    [Fact]
    public async Task BrandwiseShowsTheSalesmansTargetsAgainstHisSalesBetweenTheDates()
    {
        string salesman = NewId(), customer = NewId(), division = NewId(), brand = NewId(), item = NewId();
        var tag = "P286B " + salesman.Substring(7);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", salesman, tag + " Salesman");
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Shop");
        Sql("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, salesman);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, Division, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)", item, tag + " Soap", brand, tag + " Brand", division, tag + " Division");
        // Targets of 2024-2025: May 100, June 120 (in the dates), July 150 (after).
        foreach (var (month, qty) in new[] { (5, 100), (6, 120), (7, 150) })
            Sql("INSERT INTO SalesmanTarget (UserId, ItemId, Year, Month, Quantity, TargetType) VALUES (@p0, @p1, '2024-2025', @p2, @p3, 0)", salesman, item, month, qty);
        // Sold: May 90, June 30 (in the dates), July 500 (after).
        foreach (var (date, qty) in new[] { ("2024-05-15", 90), ("2024-06-20", 30), ("2024-07-01", 500) })
            Sql("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P286B', @p0, @p1, @p2, @p3)", DateTime.Parse(date), customer, item, qty);

        using var browser = await Browser.AdminOnScreen("35.000", "4670.000", "TargetVsAchivementBrandwise.aspx");
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        var page = await browser.Post("btnGenerate", ("cmbSalesman", salesman), ("txtFromDate", "01-May-2024"), ("txtToDate", "30-Jun-2024"));
        // Target 220, achieved 120: 54.55%.
        Assert.Matches(Cells("1", tag + " Brand", "220.00", "120.00", "54.55"), page);
        Assert.Matches(Cells("", "GRANDTOTAL", "220.00", "120.00", "54.55"), page);
    }

    [Fact]
    public async Task UpdateSalesAdditionalDetailsListsTheDistributorsVouchersWithTheirSurgeonAndRepresentative()
    {
        string distributor = NewId(), customer = NewId(), rep = NewId(), other = NewId();
        var tag = "P286B " + distributor.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", distributor, tag + " Distributor");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", other, tag + " Idle Distributor");
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Hospital");
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", rep, tag + " Rep");
        Sql("INSERT INTO SurgeonMaster (SurgeonName) VALUES (@p0)", tag + " Surgeon");
        var surgeon = Convert.ToString(Db.Positional("SELECT Id FROM SurgeonMaster WHERE SurgeonName = @p0", new object[] { tag + " Surgeon" }));
        // Two vouchers in May, one with its details; one in July (after the dates).
        foreach (var (voucher, date) in new[] { ("V1-" + tag, "2024-05-10"), ("V2-" + tag, "2024-05-11"), ("V3-" + tag, "2024-07-01") })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, @p1, @p2, @p3, '', 1)", distributor, voucher, DateTime.Parse(date), customer);
        foreach (var voucher in new[] { "V1-" + tag, "V3-" + tag })
            Sql("INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId) VALUES (@p0, @p1, @p2, @p3, @p4)", distributor, voucher, customer, surgeon, rep);

        using var browser = await Browser.AdminOnScreen("45.000", "4671.000", "UpdateSalesAdditionalDetails.aspx");
        Assert.Contains($"<option value=\"{distributor}\">{tag} Distributor</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlDistributor", distributor), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
        Assert.Matches(Cells(distributor, customer, "V1-" + tag, "&nbsp;", surgeon, tag + " Surgeon", rep, tag + " Rep"), page);
        Assert.DoesNotContain("V2-" + tag, page);
        Assert.DoesNotContain("V3-" + tag, page);

        page = await browser.Post("btnGo", ("ddlDistributor", other), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
        Assert.Contains("Data does not exists for selected criteria.", page);
    }
}
