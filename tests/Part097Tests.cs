/*
 * Adds a user row, logs in as admin and opens User Access Rights from the menu, then changes its
 * access-for list. The prompt value keeps the page. The value 2 moves to Menu Access Rights, which
 * lists the added user, and that page's Back button returns. The user row is deleted whatever the
 * outcome.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 097: User Access Rights (Administration, 1970) chooses the rights screen to open; it changes no rights itself.
public class Part097Tests
{
    /// <summary>
    /// The same per-call connection to SalesDB as the other parts, with the port taken from
    /// SQL_PORT or else 1433.
    /// </summary>
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    // The prompt leaves the page where it is; Menu Access Rights opens it with its Back button (and the test's user
    // in its list), and Back returns here.
    [Fact]
    public async Task UserAccessRightsOpensMenuAccessRightsAndComesBack()
    {
        var user = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        // The login is the id, and the name carries the id, so the listing check can only match
        // this run's user.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@Id, @Name, @Id, 'x', 1, 1)", ("@Id", user), ("@Name", "097 User " + user));
        try
        {
            // This test logs in through the login page rather than the shared admin helper, then
            // opens the menu.
            using var browser = new Browser();
            await browser.Open("Login.aspx");
            await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
            await browser.Open("Menu.aspx");
            await browser.Post("MenuBtn-60.000");
            Assert.Contains("go('UserAccessRights.aspx')", await browser.Post("Btn-1970.000"));
            Assert.Contains("Menu Access Rights</option>", await browser.Open("UserAccessRights.aspx"));
            // Choosing the list's value 0 posts back, but the address stays on
            // UserAccessRights.aspx and the list is still shown.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAccessFor"), ("ddlAccessFor", "0"));
            Assert.EndsWith("/UserAccessRights.aspx", browser.Url.AbsolutePath);
            Assert.Contains("name=\"ddlAccessFor\"", page);
            page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAccessFor"), ("ddlAccessFor", "2"));
            Assert.Equal("/MenuAccessRights.aspx", browser.Url.AbsolutePath);
            Assert.Contains("097 User " + user, page);
            Assert.Contains("name=\"btnBack\"", page);
            await browser.Post("btnBack");
            Assert.Equal("/UserAccessRights.aspx", browser.Url.AbsolutePath);
        }
        finally
        {
            // Runs even when an assertion fails, so the user does not remain in later runs' lists.
            Run("DELETE FROM UserMaster WHERE Id = @U", ("@U", user));
        }
    }
}
