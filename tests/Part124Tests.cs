/*
 * Covers the Retailing Report and its refusal without dates. The test seeds an area with its
 * region, an active dealer allocated to the admin and validated for a division, an active item and
 * three sales. It then opens the screen from the menu and picks the region and dealer for March
 * 1991. It checks the filter options, the dealer and grand-total rows, and the exported workbook.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 124: LS Reports (lsreports.aspx, Reports, 3240): 134's pridaTia.LSReports, the fuller copy of 124's LSReports.
// Its Retailing Report totals each chosen dealer's invoices, quantity and value between two dates (the portal's retailing,
// prJALTELIOTransactionBankRetailing), with the grand total last, and exports them to a workbook. The region, dealer and
// product lists come from the dealers allocated to the user (pr_JALTELIOPortal_GetFilters) and the active items.
public class Part124Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Open()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('lsreports.aspx')", await browser.Post("Btn-3240.000"));
        await browser.Open("lsreports.aspx");
        return browser;
    }

    [Fact]
    public async Task RetailingReportTotalsTheDealersSalesAndExportsThem()
    {
        // The tag is the id's last seven digits and is shared by names and ERP codes.
        string tag = NewId().Substring(8), dealer = NewId(), area = NewId(), region = NewId(), item = NewId(), major = NewId();
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, "124 Area " + tag, region, "124 Region " + tag);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dealer, "124 Dealer " + tag, "D124" + tag, area);
        // Allocates the dealer to the admin's user id under one division and marks it validated,
        // since the region and dealer lists come from dealers allocated to the user.
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'DIV124', '000000000000001');" +
            "INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, 'DIV124', 1)", dealer);
        Run("INSERT INTO PItem (ItemId, Item, ERPCode, Division, MajorId, Major, IsActive) VALUES (@p0, @p1, @p2, 'LS', @p3, @p4, 1)", item, "124 Item " + tag, "I124" + tag, major, "124 Major " + tag);
        // Invoices A (5 March, 3 units) and B (20 March, 2 units) fall within the dates, but C (2
        // February) does not, giving 2 invoices, 5 units and 5 × 10.5 = 52.50.
        foreach (var (invoice, day, quantity) in new[] { ("A", 5, 3), ("B", 20, 2), ("C", 2, 7) })  // the last is before the report's dates
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest, CustomerCode) VALUES (@p0, @p1, @p2, @p3, @p4, 10.5, 'C124')",
                dealer, invoice + tag, new DateTime(1991, invoice == "C" ? 2 : 3, day), item, quantity);

        using var browser = await Open();
        Assert.Contains($"<option value=\"{region}\">124 Region {tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{dealer}\">124 Dealer {tag}(D124{tag})</option>", browser.Html);
        // The major's name is shown upper-cased.
        Assert.Contains($"<option value=\"{major}\">124 MAJOR {tag}</option>", browser.Html);
        // Posted before Go in both tests.
        await browser.Post("btnDumpReport");
        var page = await browser.Post("btnGo", ("lstRegion", region), ("lstDealer", dealer), ("txtFromDate", "01-Mar-1991"), ("txtToDate", "31-Mar-1991"));
        Assert.Contains("Retailing Report,From Date: 01-Mar-1991, To Date: 31-Mar-1991,  Region: [124 Region " + tag + "]", page);
        // The patterns allow the quantity and value to carry trailing zeros.
        Assert.Matches($"<td>D124{tag}</td><td>124 Dealer {tag}</td><td>2</td><td>5(\\.0+)?</td><td>52\\.50*</td>", page);
        // With one dealer, the grand total equals its row.
        Assert.Matches("<td>&nbsp;</td><td>GRANDTOTAL</td><td>2</td><td>5(\\.0+)?</td><td>52\\.50*</td>", page);
        Assert.Contains("No. Of Records:2", page);

        // An image button posts its click coordinates as .x and .y, which ASP.NET reads to tell
        // that it was clicked.
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1")));
        Assert.Contains("124 Dealer " + tag, sheet);
        Assert.Contains("Invoice Value", sheet);
    }

    [Fact]
    public async Task ReportWithoutDatesIsRefused()
    {
        using var browser = await Open();
        await browser.Post("btnDumpReport");
        // Empty dates get the prompt, and no record count is rendered.
        var page = await browser.Post("btnGo", ("txtFromDate", ""), ("txtToDate", ""));
        Assert.Contains("Please select date", page);
        Assert.DoesNotContain("No. Of Records", page);
    }
}
