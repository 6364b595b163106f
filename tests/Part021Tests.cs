using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 021: Batch Wise Stock and Sales Report (Reports), each batch's opening stock, purchases, sales and closing
// stock between two dates. No page in the build makes distributors, items, purchases or sales, so the test writes
// its own to the database stand-in: a distributor in an area of the admin's, two items of a brand and one of another.
public class Part021Tests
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

    // The report's Excel export writes through the Excel object only when the setting is on; the login keeps it.
    static async Task<Browser> OpenReport(bool excelObject = false)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        if (excelObject) Sql("UPDATE Settings SET Name = 'true' WHERE Id = 'USEEXCELOBJECT'");
        try { await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin")); }
        finally { if (excelObject) Sql("UPDATE Settings SET Name = 'false' WHERE Id = 'USEEXCELOBJECT'"); }
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('batchwisestockandsalesreport.aspx')", await browser.Post("Btn-1210.000"));
        await browser.Open("batchwisestockandsalesreport.aspx");
        return browser;
    }

    [Fact]
    public async Task ShowsEachBatchsStockAndSalesOfTheBrandBetweenTheDatesAndExportsThem()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), other = NewId(), item = NewId(), item2 = NewId(), item3 = NewId();
        var tag = "P021 " + area.Substring(7);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        foreach (var (id, name, brandId) in new[] { (item, " Soap", brand), (item2, " Shampoo", brand), (item3, " Oil", other) })
            Sql("INSERT INTO PItem (ItemId, Item, ERPCode, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, 1)", id, tag + name, id.Substring(9), brandId, tag + (brandId == brand ? " Brand" : " Other"));
        // Soap: batch A bought (100) and partly sold (30) before March, sold 20 in it; batch B bought 50 in March, sold 5 in
        // it and 7 in April. Oil (the other brand) bought in March.
        foreach (var (itemId, date, qty, expiry) in new[] { (item, "2024-02-10", 100, "2025-06-30"), (item, "2024-03-05", 50, "2025-12-31"), (item3, "2024-03-06", 10, "2025-06-30") })
            Sql("INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity, ExpiryDate) VALUES (@p0, 'P', @p1, @p2, @p3, 0, @p4)", dist, DateTime.Parse(date), itemId, qty, DateTime.Parse(expiry));
        foreach (var (date, qty, expiry) in new[] { ("2024-02-20", 30, "2025-06-30"), ("2024-03-10", 20, "2025-06-30"), ("2024-03-15", 5, "2025-12-31"), ("2024-04-05", 7, "2025-12-31") })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity, ExpiryDate) VALUES (@p0, 'S', @p1, @p2, @p3, 0, @p4)", dist, DateTime.Parse(date), item, qty, DateTime.Parse(expiry));

        using var browser = await OpenReport(excelObject: true);
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
        Assert.Contains($"<option value=\"{brand}\">{tag} Brand</option>", browser.Html);

        // The brand lists its items.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlBrand", brand));
        Assert.Contains($"<option value=\"{item2}\">{tag} Shampoo</option>", page);
        Assert.DoesNotContain($"{tag} Oil", page);

        page = await browser.Post("btnGenerate", ("ddlDistributor", dist), ("ddlBrand", brand), ("ddlSku", ""), ("txtFromdt", "01-Mar-2024"), ("txtTodt", "31-Mar-2024"));
        var rows = Regex.Replace(page, "\\s+", "");
        Assert.Matches("<td>30Jun2025</td><td>70(\\.0+)?</td><td>0(\\.0+)?</td><td>20(\\.0+)?</td><td>50(\\.0+)?</td>", rows);
        Assert.Matches("<td>31Dec2025</td><td>0(\\.0+)?</td><td>50(\\.0+)?</td><td>5(\\.0+)?</td><td>45(\\.0+)?</td>", rows);
        Assert.DoesNotContain($"{tag} Oil", page);
        Assert.DoesNotContain($"<td>{tag} Shampoo</td>", page);  // nothing bought or sold

        page = await browser.Post("btExcel", ("ddlDistributor", dist), ("ddlBrand", brand), ("txtFromdt", "01-Mar-2024"), ("txtTodt", "31-Mar-2024"));
        var file = Regex.Match(page, @"window\.open\('(ManualExcelsheet/[^']*)'").Groups[1].Value;
        Assert.EndsWith(".xls", file);
        using var sheet = new ZipArchive(new MemoryStream(await browser.Download(file)));
        using var strings = new StreamReader(sheet.GetEntry("xl/sharedStrings.xml").Open());
        var text = strings.ReadToEnd();
        Assert.Contains("Batch Wise Stock and Sales Report", text);
        Assert.Contains($"{tag} Soap", text);
        Assert.Contains("Closing Stock", text);
    }

    [Fact]
    public async Task GenerateWithoutTheDatesAsksForThem()
    {
        using var browser = await OpenReport();
        var page = await browser.Post("btnGenerate", ("txtFromdt", ""), ("txtTodt", ""));
        Assert.Contains("Select FromDate", page);
        page = await browser.Post("btnGenerate", ("txtFromdt", "01-Mar-2024"), ("txtTodt", ""));
        Assert.Contains("Select ToDate", page);
        Assert.DoesNotContain("id=\"dgDistItemOpeningStock\"", page);
    }
}
