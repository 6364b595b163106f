using System;
using System.Threading.Tasks;
using Xunit;

// Part 286's Customer Master CSV (Imports 4810): a workbook of new customers checked against the template's columns
// (TemplateDetails' template 2) and the city's customers, then written out as a CSV with their ids, or its mistakes exported.
// The page hands out no template of its own: the workbook holds the columns that the page and its template name.
public class Part286eTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static readonly string[] Header = { "outlet/customer name", "City", "Customer Category", "Licence Number", "Default Payee Type", "Postal Code", "PAN Number" };

    static async Task<Browser> Checked(string tag, params string[] row)
    {
        AreaLevels.Restore(); // the page finds the city's level by the SeqNo that the setting pdistributorcity names
        var browser = await Browser.AdminOnScreen("30.000", "4810.000", "CustomerMasterCSV.aspx");
        await browser.PostFiles("btnReadExcel", ("FileUpload", "286Customers" + tag + ".xlsx", Part100aTests.Workbook("Sheet1", Header, row)));
        return browser;
    }

    [Fact]
    public async Task CustomerMasterCsvWritesTheCheckedCustomersWithTheirIds()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), city = NewId(), cls = NewId();
        Run("INSERT INTO AreaLevelMaster (AreaId, Area) VALUES (@City, @CityName); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Cls, 'CUSTOMERCLASS', @ClsName, @ClsName)",
            ("@City", city), ("@CityName", "286 City " + tag), ("@Cls", cls), ("@ClsName", "286 Class " + tag));
        try
        {
            using var browser = await Checked(tag, "M/s. 286 Shop " + tag, "286 City " + tag, "286 Class " + tag, "L" + tag, "DG", "411001", "ABCDE1234F");
            Assert.Contains("Data validated..", browser.Html);
            Assert.Contains("btnImportExcel", browser.Html);
            Assert.DoesNotContain("btnExportToExcel", browser.Html);
            var csv = Browser.FileText(await browser.PostForPopupFile("btnImportExcel"));
            // the title is taken out of the name; the city's area and the category's id are looked up, the branch is the default
            Assert.Contains($"\"286 Shop {tag}\",\"286 City {tag}\",\"286 Class {tag}\",\"L{tag}\",\"DG\",\"411001\",\"ABCDE1234F\",\"\",\"{int.Parse(city)}\",\"2265\",\"{int.Parse(cls)}\"", csv);
        }
        finally
        {
            Run("DELETE FROM AreaLevelMaster WHERE AreaId = @City; DELETE FROM SubGroupMaster WHERE Id = @Cls", ("@City", city), ("@Cls", cls));
        }
    }

    [Fact]
    public async Task CustomerMasterCsvExportsTheWorkbooksMistakes()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString();
        using var browser = await Checked(tag, "286 Shop " + tag, "286 Nowhere " + tag, "", "L" + tag, "DG", "41100A", "NA");
        Assert.DoesNotContain("btnImportExcel", browser.Html);
        var errors = Browser.FileText(await browser.PostForPopupFile("btnExportToExcel"));
        Assert.Contains("[Postal Code is not in correct format]", errors);
        Assert.Contains($"[City 286 Nowhere {tag} does not exist in database]", errors);
        Assert.Contains("[Customer Category is mandarory]", errors);
    }
}
