using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 142: Import Opening Stock CSV (ImportOpeningStockCSV.aspx, Imports 3412): the page's template (downloaded through
// its window.open), filled with a distributor's items, checked, then imported as their opening stock on the date chosen,
// in the items' own units; a quantity that is no number is refused with the row it is on.
public class Part142Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<(Browser, string)> TemplateFromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('ImportOpeningStockCSV.aspx')", await browser.Post("Btn-3412.000"));
        await browser.Open("ImportOpeningStockCSV.aspx");
        var template = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnInsertDownload"));
        return (browser, template);
    }

    [Fact]
    public async Task OpeningStockIsImportedFromThePagesTemplate()
    {
        // The shipped unit only ('Units', ConvToBase 1): a unit added here would change 059's item master template.
        string distributor = NewId(), item = NewId(), other = NewId();
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, 'P142 Distributor'); INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p1, 'P142 Item', 12), (@p2, 'P142 Other', 6)",
            distributor, item, other);
        var (browser, template) = await TemplateFromTheMenu();
        Assert.Equal("DistributorId,ItemId,UOM,Quantity", template.Trim());
        var csv = template + $"{distributor.TrimStart('0')},{item},Units,7\n{distributor},{other},Units,2\n";
        Assert.Contains("CSV File is valid file.", await browser.PostFilesWithValues("btnValidate", new[] { ("txtDate", "01-Dec-2026") }, ("fupImportCSV", "stock.csv", Encoding.UTF8.GetBytes(csv))));
        Assert.Contains("CSV File Imported Succesfully.", await browser.Post("btnImportInsertCSV"));
        Assert.Equal(7m, Convert.ToDecimal(Sql("SELECT Stock FROM OpeningStock WHERE DistributorId = @p0 AND ItemId = @p1 AND Date = '2026-12-01'", distributor, item)));
        Assert.Equal(2m, Convert.ToDecimal(Sql("SELECT Stock FROM OpeningStock WHERE DistributorId = @p0 AND ItemId = @p1", distributor, other)));
    }

    [Fact]
    public async Task QuantityThatIsNoNumberIsRefused()
    {
        string distributor = NewId(), item = NewId();
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, 'P142 Distributor'); INSERT INTO PItem (ItemId, Item) VALUES (@p1, 'P142 Item')", distributor, item);
        var (browser, template) = await TemplateFromTheMenu();
        var page = await browser.PostFilesWithValues("btnValidate", new[] { ("txtDate", "01-Dec-2026") }, ("fupImportCSV", "stock.csv", Encoding.UTF8.GetBytes(template + $"{distributor},{item},Units,seven\n")));
        Assert.Contains("CSV File is Not valid", page);
        Assert.Contains("seven is Not a numeric value.", page);
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM OpeningStock WHERE DistributorId = @p0", distributor)));
    }
}
