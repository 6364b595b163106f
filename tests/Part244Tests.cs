using System;
using System.Threading.Tasks;
using Xunit;

// Part 244: pridaTia.RouteDetails, the Route Details screen built over 018's copy (Masters 1180; Part018Tests add and
// edit a route through it). Here: a route opens with its name and areas, and saving another route under its name is
// refused. The area and route are made here.
public class Part244Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task ARouteOpensWithItsAreasAndItsNameIsNotTakenTwice()
    {
        string area = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), name = "244 Route " + area;
        var route = Convert.ToInt32(Sql("INSERT INTO AreaParentList (AreaId, Area) VALUES (@p0, @p1);" +
            " INSERT INTO RouteMaster (Name, Alias, Active) VALUES (@p2, @p3, 1);" +
            " DECLARE @Route int = SCOPE_IDENTITY(); INSERT INTO RouteAreaMapping (RouteID, RouteAreaID) VALUES (@Route, @p0); SELECT @Route",
            area, "244 Area " + area, name, "R" + area.Substring(8)));

        using var browser = await Browser.AdminOnScreen("10.000", "1180.000", "RouteDetails.aspx?id=");
        var page = await browser.Open($"RouteDetails.aspx?id={route}");
        Assert.Contains($"value=\"{name}\"", page);
        Assert.Contains($"<option value=\"{area}\">244 Area {area}</option>", page);

        await browser.Open("RouteDetails.aspx?id=");
        await browser.Post("btnAddArea", ("txtAreaName", "244 Area " + area), ("txtAreaID", area));
        Assert.Contains("Route already exists", await browser.Post("btnUpdate", ("txtName", name), ("txtAlias", "X" + area.Substring(8)), ("chkActive", "on")));
        // A new route with no area is refused with the page's own message.
        await browser.Open("RouteDetails.aspx?id=");
        Assert.Contains("Area can not be blank", await browser.Post("btnUpdate", ("txtName", "244 New " + area), ("txtAlias", "N" + area.Substring(8)), ("chkActive", "on")));
    }

    [Fact]
    public async Task ARoutesUpdateLogsItsValuesBeforeTheChange()
    {
        string area = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), name = "244 Log " + area;
        var route = Convert.ToInt32(Sql("INSERT INTO AreaParentList (AreaId, Area) VALUES (@p0, @p1);" +
            " INSERT INTO RouteMaster (Name, Alias, Active) VALUES (@p2, @p3, 1);" +
            " DECLARE @Route int = SCOPE_IDENTITY(); INSERT INTO RouteAreaMapping (RouteID, RouteAreaID) VALUES (@Route, @p0); SELECT @Route",
            area, "244 Area " + area, name, "L" + area.Substring(8)));

        using var browser = await Browser.AdminOnScreen("10.000", "1180.000", "RouteDetails.aspx?id=");
        await browser.Open($"RouteDetails.aspx?id={route}");
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", name + " New"), ("chkActive", "on")));
        // The audit log keeps the route's values before the change, then after it.
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM AuditLog WHERE LogOfChanges LIKE @p0",
            $"%Name='{name}'%Changed to%Name='{name} New'%")));
    }
}
