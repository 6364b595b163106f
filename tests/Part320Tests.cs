using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 320: the WOD Analysis screen (seldaVel.WODAnalysis, Reports): the outlets that bought, counted in the rows and
// columns chosen, shown in 029's report viewer Test.aspx or exported. No page in the build makes distributors, items
// or sales, so the test writes its own to the database stand-in.
public class Part320Tests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task OutletsOfOneItemByMonthOpenInTheViewerAndExport()
    {
        string dist = NewId(), shop1 = NewId(), shop2 = NewId(), soap = NewId(), salt = NewId(), tag = dist.Substring(7);
        var today = DateTime.Today;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, "320 Dist " + tag);
        Sql("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P320', @p1)", dist, Admin);
        foreach (var shop in new[] { shop1, shop2 })
            Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", shop, "320 Shop " + shop);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", soap, "320 Soap " + tag);
        Sql("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", salt, "320 Salt " + tag);
        // This month the soap goes to both shops (the first twice) and the salt to one; a year before the soap went to one.
        foreach (var (date, shop, item, qty) in new[] { (today, shop1, soap, 10), (today, shop1, soap, 3), (today, shop2, soap, 5), (today, shop1, salt, 7), (today.AddYears(-1), shop1, soap, 40) })
            Sql("INSERT INTO Sales (DistributorId, CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, 'P320', @p2, @p3, @p4, 0)", dist, shop, date, item, qty);

        using var browser = await Browser.AdminOnScreen("35.000", "5020.000", "WODAnalysis.aspx");
        Assert.Contains("<option value=\"ITEM\">Item</option>", browser.Html);
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        // Item chosen as the filter, the value box's autocomplete hands the item's name and id on; a user's pick posts both.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "ITEM"));
        Assert.Contains("Item:  320 Soap " + tag, await browser.Post("btnAddCriteria", ("ddlCriteria", "ITEM"), ("txtValue", "320 Soap " + tag), ("hdfValueid", soap)));
        var page = await browser.Post("btnGenrate", ("ddlCriteria", "ITEM"));
        var id = Regex.Match(page, @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);

        // Back on the criteria, Export To Excel writes the same report beside the page and opens it.
        await browser.Post("btnBack");
        page = await browser.Post("btnExportExcel", ("ddlCriteria", "ITEM"));
        var xls = Regex.Match(page, @"window\.open\('([^']*_WODAnalysis_[^']*\.xls)'").Groups[1].Value;
        Assert.NotEqual("", xls);
        Assert.Matches(Browser.Cells("320 Soap " + tag, "2", "2"), System.Text.Encoding.UTF8.GetString(await browser.Download(xls)));

        page = await browser.Open("Test.aspx?ID=" + id);
        Assert.Contains(today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture), page);
        Assert.Matches(Browser.Cells("320 Soap " + tag, "2", "2"), page);
        Assert.DoesNotContain("320 Salt " + tag, page);
    }

    [Fact]
    public async Task GenerateWithoutRowsAndColumnsIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "5020.000", "WODAnalysis.aspx");
        Assert.Contains("Please add single entry in Rows & Columns Listbox.", await browser.Post("btnGenrate"));
    }

    // By the Day takes a day of the month: a word typed in its box is refused with the day message, not an error page.
    [Fact]
    public async Task ByTheDayRefusesADayThatIsNoNumber()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "5020.000", "WODAnalysis.aspx");
        Assert.Contains("txtNDays", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbOption"), ("cmbOption", "By the Day")));
        Assert.Contains("Day Cannot be less than 0 and greater than 31", await browser.Post("btnColUp", ("cmbOption", "By the Day"), ("txtNDays", "ten")));
    }

    // Upload Criteria reads Excel workbooks: a text file is refused and not kept in the site's ManualExcelSheet folder.
    [Fact]
    public async Task UploadCriteriaKeepsNoFileThatIsNoWorkbook()
    {
        string name = "320 notes " + NewId() + ".txt";
        using var browser = await Browser.AdminOnScreen("35.000", "5020.000", "WODAnalysis.aspx");
        Assert.Contains("Please select criteria file.", await browser.PostFiles("btnUploadCriteria", ("fuBrowseExcel", name, System.Text.Encoding.UTF8.GetBytes("notes"))));
        Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(Browser.SiteFolder(), "ManualExcelSheet"), "*" + name));
    }
}
