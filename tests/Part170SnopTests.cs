using System;
using System.Threading.Tasks;
using Xunit;

// Part 170: the SNOP Report (Reports, 4005), each revision of a month's sales and operations plan (CustomerTarget,
// TargetType 2, one revision a date, as 271's AopNSnop writes them) against the month's sales, by state. No built page
// writes the plans, the customers or the sales, so the test does.
public class Part170SnopTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task SnopReportShowsEachPlanRevisionAgainstTheMonthsSales()
    {
        string tag = NewId().Substring(8), userArea = NewId(), area = NewId(), customer = NewId(), item = NewId(), brand = NewId();
        int year = DateTime.Today.Year;
        string fyear = Convert.ToString(Sql("SELECT FYear FROM PDate WHERE Date = @p0", $"{year}-06-15"));
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p1, @p0 + ',' + @p1);" +
            "INSERT INTO AreaLevelMaster (AreaId, Area, State, StateId) VALUES (@p1, @p1, @p2, @p1);" +
            "INSERT INTO PCustomer (CustomerId, Party, AreaId) VALUES (@p3, @p3, @p1);" +
            "INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p4, @p5, @p6, @p7)",
            userArea, area, "170S State " + tag, customer, item, "170S Item " + tag, brand, "170S Brand " + tag);
        // Two revisions of June's plan (40, then 50 on a later day), and June's sales: 30 (another month's do not count).
        Sql("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, Date, ItemId, TargetType) VALUES " +
            "(@p0, @p1, @p2, 6, 40, @p3, @p4, 2), (@p0, @p1, @p2, 6, 50, @p5, @p4, 2);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES " +
            "('1', 'S170', @p6, @p0, @p4, 12), ('1', 'S170', @p7, @p0, @p4, 18), ('1', 'S170', @p8, @p0, @p4, 99)",
            customer, brand, fyear, $"{year}-05-10", item, $"{year}-05-20", $"{year}-06-02", $"{year}-06-30", $"{year}-07-01");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4005.000", "SNOPReport.aspx");
            var page = await browser.Post("btnGo", ("ddlMonth", "6"), ("ddlYear", year.ToString()), ("ddlCriteria", "BRAND"));
            Assert.Contains($"170S Brand {tag} - Jun", page);
            Assert.Contains($"Revision(10-May-{year})", page);
            Assert.Contains($"Revision(20-May-{year})", page);
            Assert.Matches($"<td align=left>170S State {tag}</td>(<td[^>]*>0</td>)*<td>40</td><td>50</td><td>30</td>", page);
            Assert.Matches($"170S State {tag}", Browser.FileText(await browser.PostForPopupFile("ExportToExcel")));
        }
        finally
        {
            Sql("DELETE FROM CustomerTarget WHERE CustomerId = @p0; DELETE FROM UserAreaMapping WHERE UserAreaId = @p1", customer, userArea);
        }
    }
}
