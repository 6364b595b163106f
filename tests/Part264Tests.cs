using System;
using System.Threading.Tasks;
using Xunit;

// Part 264: Monthly Journey Plan (pridaTia.MonthlyJourneyPlan, Transactions 1903), the fuller version of the screen that
// 090a's and 113's tests plan visits on: it lists the executives below the user whose mobile app is active, and its
// search box asks for the chosen executive's distributors and retailers. No built page makes executives, so the tests do.
public class Part264Tests
{
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Executive(string name)
    {
        string id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2);" +
            " INSERT INTO MobileAppUserActivation (UserId, IsActiveMobileUser) VALUES (@p0, 1)", id, name, Admin);
        return id;
    }

    // The list has no 'Select' entry: its first executive, chosen as the page opens, is the one whose customers it offers.
    [Fact]
    public async Task MonthlyJourneyPlanSearchesTheFirstExecutivesCustomers()
    {
        string executive = Executive("!264 First " + Random.Shared.Next(1000000, 9999999));
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "1903.000", "MonthlyJourneyPlan.aspx");
            Assert.Contains("<option selected=\"selected\" value=\"" + executive + "\">", browser.Html);
            Assert.Contains("Customer_history.asmx/GetDistAndCustName\",key:\"" + executive + "\"", browser.Html);
        }
        finally
        {
            Sql("DELETE FROM MobileAppUserActivation WHERE UserId = @p0", executive);
        }
    }

    [Fact]
    public async Task MonthlyJourneyPlanRefusesAnEntryListedAlreadyAndSavesTheDayTwice()
    {
        string executive = Executive("264 Planner " + Random.Shared.Next(1000000, 9999999));
        // The reopened day lists its visits from PDistributor.
        int depot = Random.Shared.Next(1000000, 100000000), store = depot + 1;
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, '264 Depot', 1), (@p1, '264 Store', 1)", depot.ToString().PadLeft(15, '0'), store.ToString().PadLeft(15, '0'));
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "1903.000", "MonthlyJourneyPlan.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExecutive"), ("ddlExecutive", executive));
            var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(5);
            // A form sends only its checked radio button: the search is by distributor or retailer.
            (string, string)[] pick = { ("__EVENTTARGET", "Calendar1"), ("__EVENTARGUMENT", (day - new DateTime(2000, 1, 1)).Days.ToString()), ("rblResult", "0") };
            await browser.Post("__LASTFOCUS", pick);
            string entry = "Dist:264 Depot - (" + depot + ") [" + depot + "]";
            await browser.Post("btnAdd", ("txtSearch", entry), ("rblResult", "0"));
            var page = await browser.Post("btnAdd", ("txtSearch", entry), ("rblResult", "0"));
            Assert.Contains("Item already exists in the list!", page);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "\\[" + depot + "\\]</option>"));
            // Saved, then the day reopened from the calendar and saved a second time with one more entry: one plan, both visits.
            await browser.Post("btnSave", ("rblResult", "0"));
            Assert.Contains("value=\"Update\"", await browser.Post("__LASTFOCUS", pick));
            // A typed entry without a bracketed id is passed over, not the end of the save.
            await browser.Post("btnAdd", ("txtSearch", "Dist 264 typed"), ("rblResult", "0"));
            await browser.Post("btnAdd", ("txtSearch", "Dist:264 Store - (" + store + ") [" + store + "]"), ("rblResult", "0"));
            await browser.Post("btnSave", ("rblResult", "0"));
            Assert.Equal(depot + "," + store, Sql("SELECT STRING_AGG(d.EntityTypeID, ',') WITHIN GROUP (ORDER BY d.EntityTypeID) FROM MJPMasterDetails d INNER JOIN MJPMaster m ON m.ID = d.MJPMasterID WHERE m.ExecutiveID = @p0 AND d.PlannedDate = @p1", executive, day));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM MJPMaster WHERE ExecutiveID = @p0", executive)));
        }
        finally
        {
            Sql("DELETE FROM MobileAppUserActivation WHERE UserId = @p0", executive);
        }
    }

    // A distributor and a retailer may share a number: the reopened day lists both.
    [Fact]
    public async Task MonthlyJourneyPlanReopensADayWithADistributorAndARetailerOfOneNumber()
    {
        string executive = Executive("264 Shared " + Random.Shared.Next(1000000, 9999999));
        int id = Random.Shared.Next(1000000, 100000000);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, '264 Depot', 1); INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, '264 Shop', 1)", id.ToString().PadLeft(15, '0'));
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "1903.000", "MonthlyJourneyPlan.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExecutive"), ("ddlExecutive", executive));
            var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(7);
            (string, string)[] pick = { ("__EVENTTARGET", "Calendar1"), ("__EVENTARGUMENT", (day - new DateTime(2000, 1, 1)).Days.ToString()), ("rblResult", "0") };
            await browser.Post("__LASTFOCUS", pick);
            await browser.Post("btnAdd", ("txtSearch", "Dist:264 Depot - () [" + id + "]"), ("rblResult", "0"));
            await browser.Post("btnAdd", ("txtSearch", "Ret:264 Shop - () [" + id + "]"), ("rblResult", "0"));
            await browser.Post("btnSave", ("rblResult", "0"));
            var page = await browser.Post("__LASTFOCUS", pick);
            Assert.Contains("value=\"Update\"", page);
            Assert.Contains("Ret:264 Shop", page);
            Assert.Contains("Dist:264 Depot", page);
        }
        finally
        {
            Sql("DELETE FROM MobileAppUserActivation WHERE UserId = @p0", executive);
        }
    }

    // In route mode a typed name that was not picked from the suggestions carries no route id: Add passes it over.
    [Fact]
    public async Task MonthlyJourneyPlanRouteAddWithoutAPickedRouteKeepsThePage()
    {
        using var browser = await Browser.AdminOnScreen("45.000", "1903.000", "MonthlyJourneyPlan.aspx");
        Assert.Contains("GetRouteName", await browser.Post("__LASTFOCUS", ("__EVENTTARGET", "rblResult$1"), ("rblResult", "1")));
        Assert.Contains("name=\"txtSearch\"", await browser.Post("btnAdd", ("txtSearch", "264 typed route"), ("rblResult", "1")));
    }
}
