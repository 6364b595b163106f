/*
 * End-to-end tests for the Depot Stock Report, Sales Cost Analysis and the Auto Item Link verify
 * popup, driven through a browser session logged in as the admin. Each test first writes its rows
 * straight into the database, keyed by fresh random ids so that runs never share data. It then
 * reaches the page through its menu group and tile, posts the form, and matches the rendered rows
 * or exported files against numbers worked out from those rows. The helpers hand back an open
 * browser that the test must dispose.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 099 (third share): Depot Stock Report and Sales Cost Analysis (Reports, 1995-1996), and the item link verify
// popup (ItemLinkAndLogMappingAuto.aspx) that 053's Auto Item Link (Linking, 1539) opens from its Auto Link. No page
// in the build writes purchases, sales or item logs, so the tests write them to the database stand-in.
public class Part099cTests
{
    /// <summary>
    /// Id of the admin user: the distributors below are placed in its areas and allocated to it, so
    /// the admin's pages list them.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// A 15-digit, zero-padded id drawn from 1000000 up to int.MaxValue, for example 1234567
    /// becomes 000000001234567; the tests strip the zeros to tag names and codes uniquely.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Opens the admin's menu and the group, checks that the tile's answer scripts a go() to the
    /// url, then opens it; the caller owns and disposes the returned browser.
    /// </summary>
    static async Task<(Browser, string)> OpenFromMenu(string group, string tile, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        return (browser, await browser.Open(url));
    }

    // A distributor in an area of the admin's (the pages' lists), allocated to the admin (fnGetDistributorOfUser).
    static string Distributor(string name)
    {
        // The area is its own parent (@p1 twice), and the name serves as both the area's and the
        // distributor's name; the ERP code repeats the distributor id.
        string dist = NewId(), area = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p2, @p1);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p3, @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, ERPCode) VALUES (@p0, @p2, @p1, @p0);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', @p3)", dist, area, name, Admin);
        return dist;
    }

    /// <summary>
    /// Cuts the page from the first occurrence of the text and turns every tag into '|', so a table
    /// row reads as cells split by runs of '|'; an absent text makes Substring throw, failing the
    /// test.
    /// </summary>
    static string Row(string page, string from) => Regex.Replace(page.Substring(page.IndexOf(from)), "<[^>]*>", "|");

    [Fact]
    public async Task DepotStockIsEachBatchsPurchasesLessSalesAsOnTheDate()
    {
        string item = NewId(), tag = item.TrimStart('0'), dist = Distributor("Depot099 " + tag);
        Run("INSERT INTO PItem (ItemId, Item, ERPCode, UnitWeight) VALUES (@p0, @p1, @p2, 0.5)", item, "Tea099 " + tag, "C" + tag);
        // One batch received as 100 bought plus 20 free, giving the 120 of the report.
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity, ExpiryDate, BatchNo, MfgDate) VALUES (@p0, '2025-02-01', @p1, 100, 20, '2026-01-10', @p2, '2025-01-10')", dist, item, "B" + tag);
        // The 30 + 2 sale on 1 March counts; the 10 on 10 April falls after the as-on date.
        Run("INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity, ExpiryDate) VALUES (@p0, '2025-03-01', @p1, 30, 2, '2026-01-10'), (@p0, '2025-04-10', @p1, 10, 0, '2026-01-10')", dist, item);
        var (browser, page) = await OpenFromMenu("35.000", "1995.000", "DepotStockReport.aspx");
        using var _ = browser;
        Assert.Contains($"<option value=\"{dist}\">Depot099 {tag}</option>", page);
        page = await browser.Post("btnGenerate", ("ddlDistributor", dist), ("lblAsOnDt", "31-Mar-2025"));
        // 120 received less 32 sold by 31 March (the April sale is later): 88 packets of 0.5 kg.
        Assert.Contains("DEPOT STOCK AS ON : 31-Mar-2025 For Depot099 " + tag, page);
        // The manufacture and expiry dates and the batch number come from the purchase row;
        // (\.0+)? lets quantities print with or without decimals.
        Assert.Matches(@"^C\d+\|+Tea099 \d+\|+88(\.0+)?\|+44(\.0+)?\|+10 Jan 2025\|+10 Jan 2026\|+B\d+\|", Row(page, "C" + tag));
        Assert.Matches(@"^TOTAL\|+\|+88(\.0+)?\|+44(\.0+)?\|", Row(page, "TOTAL"));

        // The export answers with a window.open script; the first group captures the workbook's
        // path to download.
        var file = Regex.Match(await browser.Post("btnExportExcel"), "window.open\\('([^']*DepotStockReport[^']*)'").Groups[1].Value;
        Assert.Contains("Tea099 " + tag, Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task DepotStockAsksForADistributor()
    {
        var (browser, page) = await OpenFromMenu("35.000", "1995.000", "DepotStockReport.aspx");
        using var _ = browser;
        // An empty distributor choice, with a valid date, must bring back the prompt instead of a
        // report.
        page = await browser.Post("btnGenerate", ("ddlDistributor", ""), ("lblAsOnDt", "31-Mar-2025"));
        Assert.Contains("Select Distributor", page);
    }

    [Fact]
    public async Task SalesCostAnalysisShowsTheMarginsBeyondThePercentage()
    {
        string itemA = NewId(), itemB = NewId(), tag = itemA.TrimStart('0'), dist = Distributor("Cost099 " + tag);
        Run("INSERT INTO PItem (ItemId, Item, ERPCode) VALUES (@p0, @p1, @p2), (@p3, @p4, @p5)", itemA, "Rice099 " + tag, "RA" + tag, itemB, "Salt099 " + tag, "SB" + tag);
        Run("INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, Rate) VALUES (@p0, '2025-02-01', @p1, 100, 8), (@p0, '2025-03-02', @p1, 50, 11), (@p0, '2025-02-01', @p2, 10, 10)", dist, itemA, itemB);
        // The 99 sold on 1 April lies outside March and is left out of Rice's row.
        Run("INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES (@p0, '2025-03-10', @p1, 40, 5, 12), (@p0, '2025-03-11', @p2, 10, 0, 10.5), (@p0, '2025-04-01', @p1, 99, 0, 12)", dist, itemA, itemB);
        var (browser, page) = await OpenFromMenu("35.000", "1996.000", "SalesCostAnalysis.aspx");
        using var _ = browser;
        Assert.Contains("<option value=\"3\">Mar</option>", page);
        Assert.Contains("<option value=\"2025\">2025</option>", page);
        // Month and year are posted as the option values shown above; txtAbsPer sets the margin
        // percentage a row must exceed.
        page = await browser.Post("btnGenerate", ("ddlMonth", "3"), ("ddlYear", "2025"), ("txtAbsPer", "10"));
        // Rice: 40 sold at 12 = 480; 45 given at the average rate 9 ((800 + 550) / 150) = 405; margin 75, 18.52 %.
        // Salt: 105 against 100 is 5 %, under the 10 % asked for.
        Assert.Matches(@"^Cost099 \d+\|+RA\d+\|+Rice099 \d+\|+40(\.0+)?\|+5(\.0+)?\|+480(\.0+)?\|+9(\.0+)?\|+405(\.0+)?\|+75(\.0+)?\|+18\.52\|", Row(page, "Cost099 " + tag));
        Assert.DoesNotContain("Salt099 " + tag, page);

        // This export is read as UTF-8 text rather than as a workbook.
        var file = Regex.Match(await browser.Post("btnExcel"), "window.open\\('([^']*_SalesCostAnalysis_[^']*)'").Groups[1].Value;
        Assert.Contains("Rice099 " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task AutoLinkVerifyLinksTheItemToItsPastLink()
    {
        string item = NewId(), tag = item.TrimStart('0'), oldDist = Distributor("Old099 " + tag), newDist = Distributor("New099 " + tag);
        // The old distributor's log links code I+tag to the item with QuantityInCase 1 and
        // conversion 2.5 up to 15 Jan 2026, inside the January 2026 range posted below; the new
        // distributor's link has the same code and name but an empty target.
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1);" +
            " INSERT INTO ItemLog (DistributorId, Code, Name, TargetId, FromDate, ToDate, QuantityInCase, DealerEndConversion) VALUES (@p2, @p3, @p4, @p0, '2025-01-01', '2026-01-15', 1, 2.5);" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p5, @p3, @p4, '')",
            item, "Item099 " + tag, oldDist, "I" + tag, "Soap099 " + tag, newDist);
        // The key of the new distributor's unlinked row, which the popup must show as Item ID.
        var link = Run("SELECT ID FROM ItemLink WHERE DistributorId = @p0", newDist).ToString();
        var (browser, page) = await OpenFromMenu("20.000", "1539.000", "ItemLinkAuto.aspx");
        using var _ = browser;
        page = await browser.Post("btn_AutoLink", ("txtDistributorName", "New099 " + tag), ("hdfDistributorid", newDist), ("txtFromDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"));
        Assert.Contains("mywin.location.href='ItemLinkAndLogMappingAuto.aspx?ID='", page);
        // The popup is opened with an empty ID, just as the posted script opens it.
        page = await browser.Open("ItemLinkAndLogMappingAuto.aspx?ID=");
        Assert.Contains("Log Item Code: I" + tag, page);
        Assert.Contains("Item ID: " + link, page);
        var answer = await browser.PostBody("ItemLinkAndLogMappingAuto.aspx/UpdateItemCsv", "application/json; charset=utf-8", "{\"ItemLink\":\"\"}");
        Assert.Contains("Success", answer);
        // The past link's target, case flag and conversion must all have been copied onto the new
        // link row.
        Assert.Equal(item + "|True|2.5", Run("SELECT TargetId + '|' + CASE WHEN QuantityInCase = 1 THEN 'True' ELSE 'False' END + '|' + CONVERT(varchar(10), DealerEndConversion) FROM ItemLink WHERE ID = @p0", int.Parse(link)));

        // Export: the page's script opens, beside the page, the file that the web method names.
        var file = Regex.Match(await browser.PostBody(new Uri(Browser.Site, "ItemLinkAndLogMappingAuto.aspx/CreateItemCsv").AbsoluteUri, "application/json; charset=utf-8", "{\"ItemLink\":\"\"}"), "\"d\":\"([^\"]+)\"").Groups[1].Value;
        // The web method's JSON answer holds the file path in "d", relative to the site root.
        Assert.Contains("Soap099 " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(new Uri(Browser.Site, file).AbsoluteUri)));
    }

    [Fact]
    public async Task AutoLinkVerifyWithoutSuggestionsFindsNoData()
    {
        // This distributor has no item links or logs, so nothing can be suggested.
        string dist = Distributor("None099 " + NewId().TrimStart('0'));
        var (browser, page) = await OpenFromMenu("20.000", "1539.000", "ItemLinkAuto.aspx");
        using var _ = browser;
        page = await browser.Post("btn_AutoLink", ("txtDistributorName", "None099"), ("hdfDistributorid", dist), ("txtFromDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"));
        page = await browser.Open("ItemLinkAndLogMappingAuto.aspx?ID=");
        Assert.Contains("No data found", page);
    }
}
