using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// 035_part's ImportItemMasterCSV (a generated page class), opened from the Imports menu (ControlMaster 9351).
public class Part035ImportItemMasterTests
{
    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static async Task<(Browser, string)> Screen()
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('ImportItemMasterCSV.aspx')", await browser.Post("Btn-9351.000"));
        await browser.Open("ImportItemMasterCSV.aspx");
        // The insert template: its one line is the heading the page validates a file against.
        var file = Regex.Match(await browser.Post("btnInsertDownload"), "window.open\\('([^']*_ImportItemMasterInsertTemplate_[^']*)'").Groups[1].Value;
        return (browser, Encoding.UTF8.GetString(await browser.Download(file)).Trim());
    }

    // One item of a company the test makes, every compulsory value given: the file is valid and the import is offered.
    [Fact]
    public async Task ImportItemMasterCSVValidatesAFile()
    {
        string company = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO CompanyMaster (Id, Name) VALUES (@p0, '035 Company')", company);
        var (browser, heading) = await Screen();
        Assert.StartsWith("Srno,Name,Volume,", heading);
        var row = heading.Split(',').Select(c => c switch
        {
            "Srno" => "1", "Name" => "035I Item " + company.Substring(8), "Alias" => "035I", "ERPCODE" => "035I" + company.Substring(8),
            "CompanyID" => company, "RATEAPPLICABILITY" or "IsActive" => "1",
            "ExportCode" or "TSMRelevance" or "IsDashboard" or "HierarchyID" or "BranchId" => "",
            _ when c == c.ToUpper() => "", // the item's groups (DIVISION …), not compulsory
            _ => "1",
        });
        var csv = heading + "\r\n" + string.Join(",", row) + "\r\n";
        var page = await browser.PostFiles("btnValidate", ("fupImportCSV", "035item" + company + ".csv", Encoding.ASCII.GetBytes(csv)));
        Assert.Contains("CSV File is valid file.", page);
        Assert.DoesNotContain("disabled", Regex.Match(page, "<input[^>]*name=\"btnImportInsertCSV\"[^>]*>").Value);
        browser.Dispose();
    }

    // A file whose heading is not the template's is refused, the mismatch listed, and the import stays off.
    [Fact]
    public async Task ImportItemMasterCSVRefusesAWrongHeading()
    {
        var (browser, heading) = await Screen();
        var csv = heading.Replace("Srno,Name,", "Srno,ItemName,") + "\r\n";
        var page = await browser.PostFiles("btnValidate", ("fupImportCSV", "035itembad.csv", Encoding.ASCII.GetBytes(csv)));
        Assert.Contains("CSV File is Not valid,The Details error are listed below.", page);
        Assert.Contains("disabled", Regex.Match(page, "<input[^>]*name=\"btnImportInsertCSV\"[^>]*>").Value);
        browser.Dispose();
    }
}
