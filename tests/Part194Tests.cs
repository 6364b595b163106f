/*
 * Checks the Shelf Allocation import end to end. FilledTemplate downloads the template's header
 * through the screen and appends one outlet row, and every test posts that file to Validate first.
 * The valid file is then imported and read back from ShelfHire. The file with a blank owner must
 * fail validation, leave no ShelfHire row for the outlet, and offer its errors as a zipped CSV. A
 * seeded earlier hire in the same quarter must make validation report a duplicate.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 194: Shelf Allocation (pridaTia.DelhiShelfAllocation, Imports 4080): the shelf hire template it hands out,
// filled in with an outlet's shelf hire letter, checked (Validate) and imported into ShelfHire; a row without its
// owner's name is refused.
public class Part194Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    // The admin on the screen with the template downloaded through it, and an outlet's row for it (its owner given).
    static async Task<(Browser Browser, byte[] File, string Outlet)> FilledTemplate(string owner)
    {
        // The outlet id is the raw number, but ShelfHire is read back with it padded to 15
        // characters, so 12345678 is looked up as 000000012345678.
        string outlet = Random.Shared.Next(10000000, int.MaxValue).ToString();
        var browser = await Browser.AdminOnScreen("30.000", "4080.000", "DelhiShelfAllocation.aspx");
        // Chooses the insert template, which the following post downloads as a popup file.
        await browser.Post("btnInsertTemplate");
        string template = Browser.FileText(await browser.PostForPopupFile("btnInsertDownload"));
        Assert.StartsWith("OutletName,CustomerId,OwnerName,", template);
        // The first three of the sixteen values match the header columns checked above. The dates
        // give a hire from 01-Feb-2026 to 30-Apr-2026, and the amount is 1500.
        string row = string.Join(",", "194 Outlet " + outlet, outlet, owner, "194 Main Road", "outlet194@example.com", "194 Rep", "05-Jan-2026",
            "01-Feb-2026", "30-Apr-2026", "1500", "Credit Note", "Monthly", "l1@example.com", "194 L1", "cc@example.com", "194");
        // Trailing whitespace on the template is trimmed so the row sits directly under the
        // header, with CRLF line endings.
        return (browser, Encoding.UTF8.GetBytes(template.TrimEnd() + "\r\n" + row + "\r\n"), outlet);
    }

    [Fact]
    public async Task TheFilledTemplateIsCheckedAndImportedAsTheOutletsShelfHire()
    {
        var (browser, file, outlet) = await FilledTemplate("194 Owner");
        Assert.Contains("CSV File is valid file.", await browser.PostFiles("btnValidate", ("fupImportCSV", "shelves.csv", file)));
        // The import post carries no file, so it works from what the Validate step left in the
        // session.
        Assert.Contains("CSV File Imported Succesfully.", await browser.PostFiles("btnImportInsertCSV"));
        // Style 120 cut to ten characters yields yyyy-mm-dd, which is how ToDate reads as
        // 2026-04-30.
        Assert.Equal("194 Owner|2026-04-30", Run("SELECT OwnerName + '|' + CONVERT(varchar(10), ToDate, 120) FROM ShelfHire WHERE CustomerId = @p0 AND OutletName = @p1",
            outlet.PadLeft(15, '0'), "194 Outlet " + outlet));
        Assert.Equal(1500m, Convert.ToDecimal(Run("SELECT ShelfHireAmt FROM ShelfHire WHERE CustomerId = @p0", outlet.PadLeft(15, '0'))));
    }

    [Fact]
    public async Task ARowWithoutItsOwnerIsRefusedAndNothingImported()
    {
        var (browser, file, outlet) = await FilledTemplate("");
        var page = await browser.PostFiles("btnValidate", ("fupImportCSV", "shelves.csv", file));
        Assert.Contains("CSV File is Not valid", page);
        Assert.Contains("Blank Value", page);
        // Validation alone, when it fails, must write nothing to ShelfHire for the outlet.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM ShelfHire WHERE CustomerId = @p0", outlet.PadLeft(15, '0'))));
    }

    [Fact]
    public async Task TheRefusedRowsAreDownloadedWithTheirErrors()
    {
        var (browser, file, _) = await FilledTemplate("");
        Assert.Contains("CSV File is Not valid", await browser.PostFiles("btnValidate", ("fupImportCSV", "shelves.csv", file)));
        // The incorrect-data download is a zip; exactly one .csv entry is expected, and it must
        // carry the Blank Value error.
        using var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(await browser.PostForFile("btnDownloadIncorrectData")));
        var entry = Assert.Single(zip.Entries, e => e.FullName.EndsWith(".csv"));
        Assert.Contains("Blank Value", new System.IO.StreamReader(entry.Open()).ReadToEnd());
    }

    [Fact]
    public async Task AShelfHireOfAnOutletThatHasOneInTheQuarterIsRefusedAsADuplicate()
    {
        var (browser, file, outlet) = await FilledTemplate("194 Owner");  // from 01-Feb-2026
        // The seeded hire, 05-Jan to 31-Jan 2026, falls in the same quarter as the file's
        // 01-Feb-2026 start, which the duplicate check is expected to catch.
        Run("INSERT INTO ShelfHire (Id, OutletName, CustomerId, FromDate, ToDate) VALUES (@p0, @p1, @p2, '2026-01-05', '2026-01-31')",
            Random.Shared.Next(100000000, 200000000), "194 Outlet " + outlet, outlet.PadLeft(15, '0'));
        var page = await browser.PostFiles("btnValidate", ("fupImportCSV", "shelves.csv", file));
        Assert.Contains("CSV File is Not valid", page);
        Assert.Contains("Duplicate CustomerId", page);
    }
}
