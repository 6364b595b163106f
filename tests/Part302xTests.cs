using System;
using System.Threading.Tasks;
using Xunit;

// Part 302's TSM Productivity (Transactions, 4822, from the menu), the year chosen beside the month: kept apart from
// Part302Tests, which other screens of the part share. The TSM, its rows and the sales that fill the list of years are
// written to the database stand-in.
public class Part302xTests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // A TSM with this month's days of this year adds the same month of last year, last year chosen: the row is saved in
    // last year, beside this year's, not refused as this year's entry.
    [Fact]
    public async Task TsmProductivityIsSavedInTheYearChosen()
    {
        string tsm = NewId(), dist = NewId(), tag = tsm.Substring(7);
        string month = DateTime.Today.ToString("MMM"), lastYear = (DateTime.Today.Year - 1).ToString();
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2)",
            tsm, "P302 TSM " + tag, Admin);
        Sql("INSERT INTO TSMPRODUCTIVITY VALUES (@p0, @p1, 0, 0, 0, 5, 0, 0)", tsm, DateTime.Today);
        // Sales of this year and of last year put both years in the page's list of years.
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'P302', GETDATE(), '', 1), (@p0, 'P302', DATEADD(year, -1, GETDATE()), '', 1)", dist);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4822.000", "TSMProductivity.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSMName"), ("ddlTSMName", tsm));
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlYear"), ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", lastYear));
            var page = await browser.Post("btnAdd", ("ddlTSMName", tsm), ("ddlMonth", month), ("ddlYear", lastYear), ("txtMiscUnavail", "1"), ("txtPlanAdmin", "1"),
                ("txtGovtAdmin", "0"), ("txtProject", "3"), ("txtDaysSick", "0"), ("txtDaysTrainingDev", "0"));
            Assert.Contains("Productivity information inserted successfully.", page);
            Assert.Equal(3, Convert.ToInt32(Sql("SELECT PROJECTSDAYS FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND YEAR(MonthYear) = @p1", tsm, DateTime.Today.Year - 1)));
            Assert.Equal(5, Convert.ToInt32(Sql("SELECT PROJECTSDAYS FROM TSMPRODUCTIVITY WHERE TSMID = @p0 AND YEAR(MonthYear) = @p1", tsm, DateTime.Today.Year)));
        }
        finally
        {
            Sql("DELETE FROM TSMPRODUCTIVITY WHERE TSMID = @p0; DELETE FROM TSMHIERARCHY WHERE TSMId = @p0; DELETE FROM OrganizationTree WHERE UserId = @p0; DELETE FROM UserMaster WHERE Id = @p0", tsm);
            Sql("DELETE FROM Sales WHERE DistributorId = @p0", dist);
        }
    }
}
