using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 001: Route Outlet Details (Masters menu), which puts a salesman's outlets that are on no route yet on a route.
// No page in the build makes routes, salesmen or customers, so the test writes its own to the database stand-in.
public class Part001Tests
{
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    [Fact]
    public async Task AddPutsTheCheckedOutletOnTheRoute()
    {
        // Ids as the program makes them (digits, a number that fits an int: pages compute max(Id) + 1).
        var tag = Random.Shared.Next(10000000, 99999999).ToString();
        string salesman = ("0001" + tag).PadLeft(15, '0'), customer = "0003" + tag;
        int route;
        using (var conn = Db())
        {
            route = Convert.ToInt32(Run(conn, "INSERT INTO RouteMaster (Name) VALUES (@Name); SELECT SCOPE_IDENTITY()", ("@Name", "001 Route " + tag)));
            // Two salesmen under the admin: the list opens on the first by name, and only a change lists outlets.
            foreach (var (id, name) in new[] { (("002" + tag).PadLeft(15, '0'), "001 Salesman A " + tag), (salesman, "001 Salesman B " + tag) })
            {
                Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", id), ("@Name", name));
                Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Parent)", ("@Id", id), ("@Parent", Admin));
            }
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@Id, @Party, 'North', 'FL', '77')", ("@Id", customer), ("@Party", "001Shop" + tag));
            Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, UserId, ParentIdList) VALUES (@Id, @User, @List)", ("@Id", customer), ("@User", salesman), ("@List", Admin + "," + salesman));
        }

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('RouteOutletDetails.aspx')", await browser.Post("Btn-1010.000"));
        var page = await browser.Open("RouteOutletDetails.aspx");
        Assert.Contains($"<option value=\"{route}\">001 Route {tag}</option>", page);
        Assert.Contains($"value=\"{salesman}\">001 Salesman B {tag}</option>", page);

        // Choosing the salesman lists his outlets that are on no route.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlExecutive"), ("ddlExecutive", salesman), ("ddlRoute", route.ToString()));
        Assert.Contains($"001Shop{tag}_North_FL_77", page);
        var hidden = Regex.Match(page, "name=\"([^\"]*)CustomerId\"[^>]*value=\"" + customer + "\"").Groups[1].Value;

        page = await browser.Post("btnUpdate", (hidden + "chkSelect", "on"), ("ddlExecutive", salesman), ("ddlRoute", route.ToString()));
        Assert.Contains("self.window.close()", page);
        using (var conn = Db())
            Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM RouteOutletMaster WHERE RouteId = @Route AND OutletId = @Id", ("@Route", route), ("@Id", customer))));
    }
}
