using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 140: Price List Master Import (Imports, 3400) gives the insert template of a price list (its master's, its
// items' and its area links' columns, with the rates that the PriceListRate setting names) and inserts price lists
// from it, after checking the file. The test makes the item and fills the template as the page hands it out.
public class Part140Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<(Browser Browser, string Header)> TemplateFromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('PriceListMasterImportingCSV.aspx')", await browser.Post("Btn-3400.000"));
        await browser.Open("PriceListMasterImportingCSV.aspx");
        Assert.Contains("Insert template downloaded succesfully.", await browser.Post("btnInsertDownload"));
        using var zip = new ZipArchive(new MemoryStream(await browser.PostForFile("btnHidden")));
        return (browser, new StreamReader(zip.Entries.Single(e => e.Name != "").Open()).ReadLine());
    }

    // A line of the template: the given columns' values, the others left empty.
    static byte[] Csv(string header, params (string Column, string Value)[] values) =>
        Encoding.ASCII.GetBytes(header + "\r\n" + string.Join(",", header.Split(',').Select(c => values.FirstOrDefault(v => v.Column == c).Value ?? "")) + "\r\n");

    [Fact]
    public async Task PriceListIsImportedFromItsTemplate()
    {
        var item = Random.Shared.Next(1000000, int.MaxValue).ToString();  // within int: 015's Sequence casts ItemMaster ids to int
        Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, '140 Item')", item.PadLeft(15, '0'));
        var name = "140 List " + item;
        var (browser, header) = await TemplateFromTheMenu();
        using var _ = browser;

        var page = await browser.PostFiles("btnInsertValidFile", ("fileInsertImportCSV", "140list.csv", Csv(header,
            ("SrNo", "1"), ("PriceListDescription", name), ("Applicability", "D"), ("Sequence", "4"), ("ItemID", item),
            ("RatePerUnit", "120.5"), ("MRP", "150"), ("GroupId", "DISTRIBUTOR"), ("SubGroupId", "140"),
            ("FromDate", "2031-01-01"), ("ToDate", "2031-12-31"))));
        Assert.Contains("File is valid.", page);
        Assert.Contains("File Imported Succesfully.", await browser.Post("btnInsertImportFile"));

        var id = Sql("SELECT ID FROM PriceListMaster WHERE PriceListDescription = @p0 AND Sequence = 4", name);
        Assert.NotNull(id);
        Assert.Equal(120.5m, Convert.ToDecimal(Sql("SELECT RatePerUnit FROM PriceListDetails WHERE PriceListID = @p0 AND ItemID = @p1 AND MRP = 150", id, item.PadLeft(15, '0'))));
        Assert.Equal(new DateTime(2031, 12, 31), Convert.ToDateTime(Sql("SELECT ToDate FROM AreaPriceList WHERE PriceListID = @p0 AND GroupId = 'DISTRIBUTOR' AND SubGroupId = @p1 AND FromDate = '2031-01-01'", id, "140".PadLeft(15, '0'))));
    }

    [Fact]
    public async Task BlankRateIsRefused()
    {
        var (browser, header) = await TemplateFromTheMenu();
        using var _ = browser;
        var page = await browser.PostFiles("btnInsertValidFile", ("fileInsertImportCSV", "140blank.csv", Csv(header,
            ("SrNo", "1"), ("PriceListDescription", "140 Blank Rate"), ("Applicability", "D"), ("Sequence", "1"), ("ItemID", "1"),
            ("GroupId", "DISTRIBUTOR"), ("SubGroupId", "140"), ("FromDate", "2031-01-01"), ("ToDate", "2031-12-31"))));
        Assert.Contains("File is Not valid,RatePerUnit Should Not Be Blank", page);
        Assert.Null(Sql("SELECT ID FROM PriceListMaster WHERE PriceListDescription = '140 Blank Rate'"));
    }

    // The Update pane's Validate pressed with no file chosen is told in that pane, not in the Insert pane it hides.
    [Fact]
    public async Task UpdateValidateWithoutAFileIsToldInTheUpdatePane()
    {
        using var browser = await Browser.AdminOnScreen("30.000", "3400.000", "PriceListMasterImportingCSV.aspx");
        var page = await browser.PostFiles("btnUpdateValidFile", ("fileUpdateImportCSV", "", Array.Empty<byte>()));
        Assert.Equal("Please select File for Upload", System.Text.RegularExpressions.Regex.Match(page, "id=\"errUpdateLbl\"[^>]*>([^<]*)<").Groups[1].Value);
    }
}
