using System;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

// Part 171: Dashboard Graph Drill Down (Dashboards, 3800): the posted sales (PostedTransaction) of admin's distributors in
// the months chosen, a slice an area, drilled down to the divisions of the area clicked (its page method GraphClick), by
// prGetDashboardGraphDrillDown; Header12 (Administration, 3801): the company's name. The tests post sales in years no
// other test uses.
public class Part171Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A distributor of admin's in a new area of that name; returns its id.
    static string Distributor(string area)
    {
        string areaId = NewId(), id = NewId();
        Run("INSERT INTO AreaLevelMaster (AreaId, Area) VALUES (@p0, @p1)", areaId, area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", id, area + " Dealer", areaId);
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", id, NewId(), Admin);
        return id;
    }

    static string Division(string name)
    {
        var id = NewId();
        Run("INSERT INTO PItem (ItemId, Item, DivisionId, Division, IsActive) VALUES (@p0, @p1, @p0, @p1, 1)", id, name);
        return id;
    }

    // The division goes in the key that GraphParameters names it in (013's Update Graph Setting may reorder them).
    static void Sale(string distributor, string day, string division, int qty) =>
        Run($"INSERT INTO PostedTransaction (DistributorId, VoucherDate, Key{Array.IndexOf(Run("SELECT Name FROM Settings WHERE Id = 'GraphParameters'").ToString().ToUpperInvariant().Split(','), "DIVISION") + 1}, SaleQuantity, InvoiceYear) VALUES (@p0, @p1, @p2, @p3, @p4)",
            distributor, DateTime.Parse(day), division, qty, DateTime.Parse(day).Year);

    // March 2041: area A sells 30 of one division and 10 of another, area B 25 (its April sale is not counted).
    [Fact]
    public async Task DrillDownShowsEachAreasSalesThenTheDivisionsOfTheAreaClicked()
    {
        var tag = "171D" + NewId().Substring(9);
        string a = Distributor(tag + " A"), b = Distributor(tag + " B"), div1 = Division(tag + " Div1"), div2 = Division(tag + " Div2");
        Sale(a, "2041-03-05", div1, 30); Sale(a, "2041-03-20", div2, 10); Sale(b, "2041-03-10", div1, 25); Sale(b, "2041-04-02", div1, 100);

        using var browser = await Screen("40.000", "3800.000", "DashboardGraphDrillDown.aspx");
        Assert.Contains("var levels = 'Area,Division,Major,Customer Group'", browser.Html);
        Assert.Contains("<option value=\"2041\">2041</option>", browser.Html);
        var page = await browser.Post("btnCreatePieChart", ("lstMonth", "Mar"), ("ddlYear", "2041"), ("ddlUOM", "1"));
        Assert.Contains("{\"name\": \"" + tag + " A\",\"y\":\"40", page);
        Assert.Contains("{\"name\": \"" + tag + " B\",\"y\":\"25", page);
        Assert.Matches("id=\"divAreaLevel\"[^>]*>Area<", page);

        var answer = JsonDocument.Parse(await browser.PostBody("DashboardGraphDrillDown.aspx/GraphClick", "application/json; charset=utf-8",
            "{\"ControlId\":\"Division\",\"PreviousControlId\":\"Area\",\"ControlValue\":\"" + tag + " A\",\"Months\":\"Mar,\",\"Year\":\"2041\",\"UOM\":\"Units\",\"BackClick\":false,\"RightClick\":false}"))
            .RootElement.GetProperty("d");
        var slices = JsonDocument.Parse(answer[0].GetString()).RootElement;
        Assert.Equal(2, slices.GetArrayLength());
        Assert.Equal(tag + " Div1", slices[0].GetProperty("name").GetString());
        Assert.Equal(30.0, double.Parse(slices[0].GetProperty("y").GetString()));
        Assert.Equal(tag + " Div2", slices[1].GetProperty("name").GetString());
        Assert.Equal(10.0, double.Parse(slices[1].GetProperty("y").GetString()));
        Assert.Contains("<td>Division</td><td>Units</td>", answer[1].GetString());
    }

    // No month chosen: the page shows the current month's sales.
    [Fact]
    public async Task DrillDownWithoutAMonthShowsTheCurrentMonth()
    {
        var tag = "171M" + NewId().Substring(9);
        string a = Distributor(tag + " A"), div = Division(tag + " Div");
        var month = DateTime.Today.Month;
        Sale(a, $"2042-{month:00}-05", div, 12); Sale(a, $"2042-{month % 12 + 1:00}-05", div, 50);

        using var browser = await Screen("40.000", "3800.000", "DashboardGraphDrillDown.aspx");
        var page = await browser.Post("btnCreatePieChart", ("ddlYear", "2042"), ("ddlUOM", "1"));
        Assert.Contains("{\"name\": \"" + tag + " A\",\"y\":\"12", page);
    }

    [Fact]
    public async Task HeaderShowsTheCompanysName()
    {
        var name = (string)Run("SELECT Name FROM Settings WHERE Id = 'COMPANYNAME'");
        using var browser = await Screen("60.000", "3801.000", "Header12.aspx");
        Assert.Contains("<span id=\"lblName\">" + System.Net.WebUtility.HtmlEncode(name) + "</span>", browser.Html);
    }
}
