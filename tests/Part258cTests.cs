using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 258, remaining: Target Vs Achievement KPI (Reports 4320, TargetVsAchievKPIReport): a distributor's target of two
// months against its sales (prTargetVsAchivement_RetailKPI), with its retail KPIs (active outlets, bill productivity,
// LPPC), shown and opened as the exported file.
public class Part258cTests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task TargetVsAchievementKpiShowsEachMonthsAchievementAndTheKpis()
    {
        string dealer = NewId(), billed = NewId(), idle = NewId(), item1 = NewId(), item2 = NewId(), tag = dealer.TrimStart('0');
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@p0, @p1, @p2)", dealer, "Dealer258c " + tag, "E" + tag);
        Run("INSERT INTO PCustomer (CustomerId, Party, DefaultDistributorId) VALUES (@p0, 'Billed', @p2), (@p1, 'Idle', @p2)", billed, idle, dealer);
        var uom = Run("INSERT INTO UOMMaster (UOMDescription) VALUES (@p0); SELECT SCOPE_IDENTITY()", "Cases" + tag);
        // the unit is taken out again: the item templates (059's ImportItemMasterCSV) head a column for every unit
        try
        {
            var target = Run("INSERT INTO TargetMaster (Name, DistributionLevel, TargetOf, UOM) VALUES (@p0, 1, 1, @p1); SELECT SCOPE_IDENTITY()", "Target258c " + tag, uom);
            Run("INSERT INTO TargetDetails (TargetMasterId, EntityId, FromDate, ToDate, Target) VALUES (@p0, @p1, '2031-01-01', '2031-01-31', 100), (@p0, @p1, '2031-02-01', '2031-02-28', 80)", target, dealer);
            // January: bill V1 of two items (30 + 20 of 100), February: bill V2 of one (40 of 80); one of the two outlets billed.
            foreach (var (bill, date, item, qty) in new[] { ("V1", "2031-01-10", item1, 30), ("V1", "2031-01-10", item2, 20), ("V2", "2031-02-03", item1, 40) })
                Run("INSERT INTO Sales (DistributorId, CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", dealer, billed, bill + tag, date, item, qty);

            using var browser = await Browser.AdminOnScreen("35.000", "4320.000", "TargetVsAchievKPIReport.aspx");
            Assert.Contains($"<option value=\"{target}\">Target258c {tag}</option>", browser.Html);
            var page = await browser.Post("btnGenerate", ("ddlTargetName", target.ToString()), ("rdoRowCol", "0"));
            Assert.Contains("Jan-2031", page);
            var row = Regex.Replace(Regex.Replace(page.Substring(page.IndexOf(">E" + tag + "<") + 1), "<[^>]*>", "|"), "(\\|\\s*)+", "|");
            Assert.Matches($"^\\|E{tag}\\|Dealer258c {tag}\\|Cases{tag}\\|100(\\.0+)?\\|50(\\.0+)?\\|50(\\.0+)?\\|80(\\.0+)?\\|40(\\.0+)?\\|50(\\.0+)?\\|2\\|1\\|50(\\.0+)?\\|2\\|1\\|2(\\.0+)?\\|3\\|2\\|1\\.50*\\|", "|" + row);
            var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_TargetVsAchievementKPI_[^']*)'").Groups[1].Value;
            Assert.Contains("Dealer258c " + tag, Browser.FileText(await browser.Download(file)));
        }
        finally
        {
            Run("DELETE FROM UOMMaster WHERE Id = @p0", uom);
        }
    }
}
