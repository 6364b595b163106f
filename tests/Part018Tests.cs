/*
 * Checks the Route Details page end to end: areas are inserted straight into AreaParentList, then
 * the page is reached through the Masters menu, an area is added, and the route is saved. The
 * database is then queried for RouteMaster, RouteAreaMapping and RouteAreaMappingHistory rows.
 * Each check opens its own short-lived connection through Db and Run. The second test only posts
 * an empty area.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 018: Route Details (Masters menu; RouteDetails.aspx?id= makes a new route, ?id=N edits route N), a route
// and the areas it runs through. No page in the build makes areas, so the test writes its own to the database stand-in.
public class Part018Tests
{
    /// <summary>
    /// The caller owns the returned open connection and must dispose it; the port comes from
    /// SQL_PORT, else 1433.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Returns the first column of the first row, which is null for an INSERT; callers convert
    /// counts and ids themselves.
    /// </summary>
    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Picks from 1000000 up to int.MaxValue - 1 and pads to 15 digits, e.g. 1234567 becomes
    /// 000000001234567, so reruns are unlikely to reuse an area id.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        // The tile only answers with the address, so the test opens it itself; an empty id means a
        // new route.
        Assert.Contains("go('RouteDetails.aspx?id=')", await browser.Post("Btn-1180.000"));
        await browser.Open("RouteDetails.aspx?id=");
        return browser;
    }

    [Fact]
    public async Task AddMakesTheRouteWithItsAreasAndUpdateMovesThem()
    {
        string first = NewId(), second = NewId(), name = "018 Route " + first;
        using (var conn = Db())
            foreach (var area in new[] { first, second })
                Run(conn, "INSERT INTO AreaParentList (AreaId, Area) VALUES (@Id, @Area)", ("@Id", area), ("@Area", "018 Area " + area));
        using var browser = await FromTheMenu();
        Assert.Contains("value=\"Add\"", browser.Html);

        // Both fields are posted as the area tree would fill them, and the chosen area then
        // appears as an option.
        var page = await browser.Post("btnAddArea", ("txtAreaName", "018 Area " + first), ("txtAreaID", first));
        Assert.Contains($"<option value=\"{first}\">018 Area {first}</option>", page);
        // The alias is R plus the last seven digits of first.
        page = await browser.Post("btnUpdate", ("txtName", name), ("txtAlias", "R" + first.Substring(8)), ("chkActive", "on"));
        Assert.Contains("self.window.close()", page);
        int route;
        using (var conn = Db())
        {
            route = Convert.ToInt32(Run(conn, "SELECT Id FROM RouteMaster WHERE Name = @Name AND Active = 1", ("@Name", name)));
            Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM RouteAreaMapping WHERE RouteID = @Route AND RouteAreaID = @Area", ("@Route", route), ("@Area", first))));
        }

        // The route opens with its area; swapping the area keeps the old link in the history.
        page = await browser.Open($"RouteDetails.aspx?id={route}");
        Assert.Contains($"value=\"{name}\"", page);
        Assert.Contains($"<option value=\"{first}\">018 Area {first}</option>", page);
        await browser.Post("btnRemoveArea", ("lstArea", first));
        await browser.Post("btnAddArea", ("txtAreaName", "018 Area " + second), ("txtAreaID", second));
        // chkActive is posted again because an unchecked box sends nothing, which would save the
        // route inactive.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("chkActive", "on")));
        using (var conn = Db())
        {
            Assert.Equal(second, Run(conn, "SELECT RouteAreaID FROM RouteAreaMapping WHERE RouteID = @Route", ("@Route", route)));
            Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM RouteAreaMappingHistory WHERE RouteMasterID = @Route AND RouteAreaID = @Area", ("@Route", route), ("@Area", first))));
        }
    }

    [Fact]
    public async Task AddingAnAreaWithoutPickingOneIsRefused()
    {
        using var browser = await FromTheMenu();
        var page = await browser.Post("btnAddArea", ("txtAreaName", ""), ("txtAreaID", ""));
        Assert.Contains("Please Select Area from AreaTree", page);
        Assert.DoesNotContain("<option", page);
    }
}
