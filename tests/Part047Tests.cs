using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 047: Weekly Plan CSV (Imports) writes an executive's brand and party plan templates for a month as CSV files
// and imports them filled in: each brand's share of the month in its four weeks (BrandMonthWeekProjection), each
// party's target of each brand (CustomerTarget). No page in the build makes executives, their customers or items, so
// the test writes its own to the database stand-in.
public class Part047Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An executive under admin, a customer of theirs in a division, and a brand (one item) of that division.
    record Plan(string Exec, string Name, string Customer, string Party, string Brand, string BrandName, string Item);

    static Plan MakePlan()
    {
        string exec = NewId(), customer = NewId(), division = NewId(), brand = NewId(), item = NewId(), tag = "P047 " + exec.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p0, 2, 1)", exec, tag + " Exec");
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", exec);
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, exec);
        Run("INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'Hill', 'FL', '77')", customer, tag + " Store");
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, BrandAlias, BrandSequence, BrandAliasSequence, DivisionId) VALUES (@p0, @p1, @p2, @p3, @p4, 1, '1', @p5)",
            item, tag + " Cola 1L", brand, tag + " Cola", tag + " CL", division);
        return new Plan(exec, tag + " Exec", customer, tag + " Store_Hill_FL_77", brand, tag + " Cola", item);
    }

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('WeeklyPlanCSV.aspx')", await browser.Post("Btn-1470.000"));
        await browser.Open("WeeklyPlanCSV.aspx");
        return browser;
    }

    static Task<string> Import(Browser browser, string fileName, string csv) =>
        browser.PostFiles("btnImportExcel", ("FileUpload1", fileName, Encoding.UTF8.GetBytes(csv)));

    static string BrandCsv(Plan p, string weeks) =>
        $"\r\n{p.Exec},Executive,{p.Name}\r\n3,MonthYear,Mar_2024\r\nBRANDID,BRAND,WEEK 1,WEEK 2,WEEK 3,WEEK 4\r\n{p.Brand},{p.BrandName},{weeks}\r\n";

    [Fact]
    public async Task ImportsABrandsWeeklySharesAndTheBrandCsvShowsThem()
    {
        var p = MakePlan();
        using var browser = await FromTheMenu();
        Assert.Contains($"<option value=\"{p.Exec}\">{p.Name}</option>", browser.Html);
        // The brand CSV as the page hands it out, its weeks filled in.
        var template = Encoding.UTF8.GetString(await browser.PostForFile("btnCreateBrandExcel", ("ddlExecutive", p.Exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3")));
        Assert.Contains($"{p.Brand},{p.BrandName},,,,", template);
        Assert.Contains("File imported successfully.", await Import(browser, "Brand_WeeklyPlanExcel_" + p.Exec + ".csv", template.Replace($"{p.Brand},{p.BrandName},,,,", $"{p.Brand},{p.BrandName},10,20,30,40")));

        var csv = Encoding.UTF8.GetString(await browser.PostForFile("btnCreateBrandExcel", ("ddlExecutive", p.Exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3")));
        Assert.Contains($"{p.Exec},Executive,{p.Name}", csv);
        Assert.Contains("3,MonthYear,Mar_2024", csv);
        Assert.Contains($"{p.Brand},{p.BrandName},10,20,30,40", csv);
    }

    [Fact]
    public async Task ThePartyCsvFilledInGivesTheCustomersTargets()
    {
        var p = MakePlan();
        using var browser = await FromTheMenu();
        var csv = Encoding.UTF8.GetString(await browser.PostForFile("btnCreatePartyExcel", ("ddlExecutive", p.Exec), ("ddlFinacialYear", "2024"), ("ddlMonthName", "3"))).Replace("\r", "");
        Assert.Contains($",PARTY,{p.BrandName.Replace("Cola", "CL")}\nBrandId,,{p.Brand}\n", csv);
        Assert.Contains($"{p.Customer},{p.Party},\n", csv);

        csv = csv.Replace($"{p.Customer},{p.Party},", $"{p.Customer},{p.Party},25");
        Assert.Contains("File imported successfully.", await Import(browser, "Party_WeeklyPlanExcel_" + p.Exec + ".csv", csv));
        // March 2024 falls in the financial year 2023-2024 (it starts in April).
        Assert.Equal(1, Run("SELECT COUNT(*) FROM CustomerTarget WHERE CustomerId = @p0 AND BrandId = @p1 AND Year = '2023-2024' AND Month = 3 AND Quantity = 25 AND ItemId = @p2 AND TargetType = 3", p.Customer, p.Brand, p.Item));
    }

    [Fact]
    public async Task ListsTheBrandsWhoseWeeksDoNotSumTo100()
    {
        var p = MakePlan();
        using var browser = await FromTheMenu();
        var page = await Import(browser, "Brand_WeeklyPlanExcel_" + p.Exec + ".csv", BrandCsv(p, "10,20,30,30"));
        Assert.Contains("The following brands having sum not equal to 100", page);
        Assert.Contains($"Brand:{p.BrandName}, Values:Week1:10,Week2:20,Week3:30,Week4:30", page);
        Assert.Equal(0, Run("SELECT COUNT(*) FROM BrandMonthWeekProjection WHERE UserId = @p0", p.Exec));
    }
}
