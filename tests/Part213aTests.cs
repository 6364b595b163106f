using System;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 213, first half: Dashboard Customer Analysis (Dashboards, 4140; in Selsalix.Master): the sales of a distributor's
// customers by segment for a financial year, and its top customers this year; Dashboard Graph Drill Down of the wall bays
// (Dashboards, 4141): the asset value of the wall bays installed in the month chosen, by region, then by state (its page
// method GraphClick); Distributor Division (Masters, 4142; 270's version): a distributor's division and salesman, and a
// distributor with none. The tests make their own distributors, customers, wall bays and areas.
public class Part213aTests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    static string Customer(string name, string segment)
    {
        var id = NewId();
        Run("INSERT INTO PCustomer (CustomerId, Party, CustomerSegment) VALUES (@p0, @p1, @p2)", id, name, segment);
        return id;
    }

    static void Sale(string distributor, string customer, string item, DateTime day, int qty) =>
        Run("INSERT INTO Sales (DistributorId, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, @p1, @p2, @p3, @p4)",
            distributor, day, customer, item, qty);

    // FY 2019-2020: segment A sells 30 + 10, segment B 25 (the sale of May 2018 is another year's); this year, the
    // second customer sells 7 and the first 5.
    [Fact]
    public async Task CustomerAnalysisShowsEachSegmentsSalesAndTheTopCustomers()
    {
        var tag = "213C" + NewId().Substring(9);
        string dist = NewId(), item = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", dist, tag + " Dealer");
        Run("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p0, 1)", dist);
        Run("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, tag + " Item");
        string c1 = Customer(tag + " One", tag + " A"), c2 = Customer(tag + " Two", tag + " A"), c3 = Customer(tag + " Three", tag + " B");
        Sale(dist, c1, item, new DateTime(2019, 6, 5), 30); Sale(dist, c2, item, new DateTime(2020, 2, 5), 10);
        Sale(dist, c3, item, new DateTime(2019, 9, 5), 25); Sale(dist, c3, item, new DateTime(2018, 5, 5), 100);
        Sale(dist, c1, item, DateTime.Today, 5); Sale(dist, c2, item, DateTime.Today, 7);
        var distValue = int.Parse(dist).ToString();

        using var browser = await Screen("40.000", "4140.000", "DashboardCustomerAnalysis.aspx");
        Assert.Contains("<option value=\"" + distValue + "\">" + tag + " Dealer</option>", browser.Html);
        var page = await browser.Post("ctl00$ContentPlaceHolder1$btnGo", ("ctl00$ContentPlaceHolder1$lstDistributor", distValue),
            ("ctl00$ContentPlaceHolder1$ddlYear", "2019-2020"), ("ctl00$ContentPlaceHolder1$ddlUnit", "1"));
        Assert.Matches("\\{\\\\\"name\\\\\":\\\\\"" + tag + " A\\\\\",\\\\\"y\\\\\":\\\\\"40(\\.00)?\\\\\"\\}", page);
        Assert.Matches("\\{\\\\\"name\\\\\":\\\\\"" + tag + " B\\\\\",\\\\\"y\\\\\":\\\\\"25(\\.00)?\\\\\"\\}", page);
        Assert.Contains("Count of distributors: 1", page);

        await browser.Post("ctl00$ContentPlaceHolder1$btnYTD");
        page = await browser.Post("ctl00$ContentPlaceHolder1$btnGo", ("ctl00$ContentPlaceHolder1$lstDistributor", distValue),
            ("ctl00$ContentPlaceHolder1$txtTopCount", "10"));
        var rows = Regex.Matches(page, "<td>" + tag + " (\\w+)</td><td>" + tag + " Dealer</td><td>([\\d.]+)</td>");
        Assert.Equal(2, rows.Count);
        Assert.Equal("Two", rows[0].Groups[1].Value);
        Assert.Equal(7.0, double.Parse(rows[0].Groups[2].Value));
        Assert.Equal("One", rows[1].Groups[1].Value);
        Assert.Equal(5.0, double.Parse(rows[1].Groups[2].Value));
    }

    static void WallBay(string region, string state, DateTime installed, decimal value) =>
        Run("INSERT INTO PostedTransactionWallBay (AssetId, Region, State, SalesmanId, InstallationDate, AssetValue, MonthlyPayout) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 10)",
            NewId(), region, state, Admin, installed, value);

    // March 2043: region 1 holds wall bays of 100 and 50 (two states), region 2 one of 70; April's is not counted.
    [Fact]
    public async Task WallBayDrillDownShowsEachRegionsAssetValueThenTheStatesOfTheRegionClicked()
    {
        var tag = "213W" + NewId().Substring(9);
        WallBay(tag + " R1", tag + " S1", new DateTime(2043, 3, 4), 100); WallBay(tag + " R1", tag + " S2", new DateTime(2043, 3, 9), 50);
        WallBay(tag + " R2", tag + " S3", new DateTime(2043, 3, 12), 70); WallBay(tag + " R2", tag + " S3", new DateTime(2043, 4, 2), 500);
        Run("INSERT INTO PostedTransaction (DistributorId, VoucherDate, SaleQuantity, InvoiceYear) VALUES (@p0, @p1, 0, 2043)", NewId(), new DateTime(2043, 3, 1));

        using var browser = await Screen("40.000", "4141.000", "DashboardGraphDrillDownPWallbay.aspx");
        Assert.Contains("var levels = 'REGION,STATE,CITY,PARTY'", browser.Html);
        var page = await browser.Post("btnCreatePieChart", ("lstMonth", "Mar"), ("ddlYear", "2043"), ("ddlUOM", "Asset Value"));
        Assert.Matches("\\{\"name\": \"" + tag + " R1\",\"y\":\"150(\\.00)?\"", page);
        Assert.Matches("\\{\"name\": \"" + tag + " R2\",\"y\":\"70(\\.00)?\"", page);

        var answer = JsonDocument.Parse(await browser.PostBody("DashboardGraphDrillDownPWallbay.aspx/GraphClick", "application/json; charset=utf-8",
            "{\"ControlId\":\"STATE\",\"PreviousControlId\":\"REGION\",\"ControlValue\":\"" + tag + " R1\",\"Months\":\"Mar,\",\"Year\":\"2043\",\"UOM\":\"Asset Value\"}"))
            .RootElement.GetProperty("d").GetString();
        var slices = JsonDocument.Parse(answer).RootElement;
        Assert.Equal(2, slices.GetArrayLength());
        Assert.Equal(tag + " S1", slices[0].GetProperty("name").GetString());
        Assert.Equal(100.0, double.Parse(slices[0].GetProperty("y").GetString()));
        Assert.Equal(tag + " S2", slices[1].GetProperty("name").GetString());
        Assert.Equal(50.0, double.Parse(slices[1].GetProperty("y").GetString()));
    }

    // An area of admin's with two distributors: the first has admin as its salesman in a division, the second none.
    [Fact]
    public async Task DistributorDivisionListsTheLinkedSalesmanAndTheUnlinkedDistributor()
    {
        var tag = "213D" + NewId().Substring(9);
        string area = NewId(), linked = NewId(), unlinked = NewId(), division = NewId();
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0)", area);
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, ERPCode) VALUES (@p0, @p1, @p2, @p3, @p4)", linked, tag + " Linked", area, tag + " Area", tag + "L");
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, ERPCode) VALUES (@p0, @p1, @p2, @p3, @p4)", unlinked, tag + " Unlinked", area, tag + " Area", tag + "U");
        Run("INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@p0, @p0, @p1)", division, tag + " Division");
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", linked, division, Admin);
        var adminName = (string)Run("SELECT Name FROM UserMaster WHERE Id = @p0", Admin);

        using var browser = await Screen("10.000", "4142.000", "DistributorDivision.aspx");
        Assert.Contains("<option value=\"" + linked + "\">" + tag + " Linked, " + tag + " Area</option>", browser.Html);
        var page = await browser.Post("btSearch", ("ddlDistributor", linked), ("ddlOption", "Linked"));
        Assert.Matches("<td>" + tag + "L</td><td>" + tag + " Linked</td><td>" + tag + " Area</td><td>[^<]*</td><td>" + tag + " Division</td><td>" + Regex.Escape(adminName) + "</td>", page);

        // The grid shows 20 rows a page, and other tests add distributors to admin's areas: each is searched alone.
        page = await browser.Post("btSearch", ("ddlDistributor", unlinked), ("ddlOption", "Unlinked"));
        Assert.Contains("<td>" + tag + "U</td><td>" + tag + " Unlinked</td>", page);
        page = await browser.Post("btSearch", ("ddlDistributor", linked), ("ddlOption", "Unlinked"));
        Assert.DoesNotContain(tag + " Linked</td>", page);
    }
}
