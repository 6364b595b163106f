using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 009: EditBranchDivisionItem, the popup that moves an item's branch link to another division (Linking menu;
// it opens on the link's ids in its address). No page in the build makes branches, divisions, items or their
// links, so the test writes its own to the database stand-in.
public class Part009Tests
{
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

    // A branch, two divisions and an item linked to the branch under the first division.
    static (string Branch, string Division, string Other, string Item) MakeData()
    {
        // Ids as the program makes them (digits, a number that fits an int: pages compute max(Id) + 1).
        string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var tag = NewId();
        string branch = tag, division = NewId(), other = NewId(), item = NewId();
        using var conn = Db();
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'BRANCH', @Name, @Id)", ("@Id", branch), ("@Name", "Branch " + tag));
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'DIVISION', @Name, 'DA')", ("@Id", division), ("@Name", "Div A " + tag));
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Id, 'DIVISION', @Name, 'DB')", ("@Id", other), ("@Name", "Div B " + tag));
        Run(conn, "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@Id, @Name, @Div, 'Div A')", ("@Id", item), ("@Name", "Item " + tag), ("@Div", division));
        Run(conn, "INSERT INTO BranchDivisionItem (BranchId, DivisionId, ItemId) VALUES (@B, @D, @I)", ("@B", branch), ("@D", division), ("@I", item));
        return (branch, division, other, item);
    }

    // Logs in, opens the page from the menu (Linking, then its tile), then on the link as its opener does.
    static async Task<Browser> OpenPage(string branch, string division, string item)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-20.000");
        var url = Regex.Match(await browser.Post("Btn-1090.000"), @"go\('([^']*)'\)").Groups[1].Value;
        Assert.Equal("EditBranchDivisionItem.aspx?BranchId=&DivisionId=&ItemId=", url);
        Assert.Contains($"value=\"{division}\">Div A", await browser.Open(url));
        await browser.Open($"EditBranchDivisionItem.aspx?BranchId={branch}&DivisionId={division}&ItemId={item}");
        return browser;
    }

    [Fact]
    public async Task UpdateMovesTheLinkToTheChosenDivisionAfterTheOverwriteIsConfirmed()
    {
        var (branch, division, other, item) = MakeData();
        using var browser = await OpenPage(branch, division, item);
        Assert.Contains("Branch " + branch.Substring(0, 14), browser.Html);
        Assert.Contains("Item " + branch, browser.Html);  // MakeData names the item after the branch id
        Assert.Contains($"selected=\"selected\" value=\"{division}\"", browser.Html);

        // The item already has a link at this branch: the page asks before overwriting it, and the
        // confirm form posts txtVal=1 back to the page.
        Assert.Contains("Overwrite Existing Data", await browser.Post("btUpdate", ("cmbDivision", other)));
        Assert.Contains("self.window.close()", await browser.PostBody(browser.Url.PathAndQuery, "application/x-www-form-urlencoded", "txtVal=1"));

        using var conn = Db();
        Assert.Equal(other, Run(conn, "SELECT DivisionId FROM BranchDivisionItem WHERE BranchId = @B AND ItemId = @I", ("@B", branch), ("@I", item)));
        Assert.Equal(1, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM BranchDivisionItem WHERE BranchId = @B AND ItemId = @I", ("@B", branch), ("@I", item))));
        Assert.Equal($"{other}|Div B {branch}|DB", Run(conn, "SELECT DivisionId + '|' + Division + '|' + DivisionAlias FROM PItem WHERE ItemId = @I", ("@I", item)));
    }

    [Fact]
    public async Task DecliningTheOverwriteLogsNoDivisionChange()
    {
        var (branch, division, other, item) = MakeData();
        using var browser = await OpenPage(branch, division, item);
        Assert.Contains("Overwrite Existing Data", await browser.Post("btUpdate", ("cmbDivision", other)));
        await browser.PostBody(browser.Url.PathAndQuery, "application/x-www-form-urlencoded", "txtVal=0");

        using var conn = Db();
        Assert.Equal(division, Run(conn, "SELECT DivisionId FROM BranchDivisionItem WHERE BranchId = @B AND ItemId = @I", ("@B", branch), ("@I", item)));
        Run(conn, "EXEC prCreateMonthWiseTables 'SelsalixAuditLog'");
        var table = (string)Run(conn, "SELECT 'SelsalixAuditLog_' + CONVERT(varchar(6), GETDATE(), 112)");
        Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM " + table + " WHERE MasterId = @I AND AfterValue LIKE @New", ("@I", item), ("@New", "%" + other + "%"))));
    }

    [Fact]
    public async Task DeleteOfADivisionAssignedToASalesmanIsRefused()
    {
        var (branch, division, _, item) = MakeData();
        using (var conn = Db())
            Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@C, @D, '000000000000001')", ("@C", item), ("@D", division));
        using var browser = await OpenPage(branch, division, item);
        await browser.Post("btDelete");
        Assert.Contains("Can't Delete Link as Division is assigned to Salesman", browser.Html);
        Assert.DoesNotContain("self.window.close()", browser.Html);
        using var db = Db();
        Assert.Equal(1, Convert.ToInt32(Run(db, "SELECT COUNT(*) FROM BranchDivisionItem WHERE BranchId = @B AND ItemId = @I", ("@B", branch), ("@I", item))));
    }

    [Fact]
    public async Task UpdateLinksAnItemThatTheBranchHasNoLinkFor()
    {
        var (branch, division, other, item) = MakeData();
        using (var conn = Db())
            Run(conn, "DELETE FROM BranchDivisionItem WHERE BranchId = @B", ("@B", branch));
        using var browser = await OpenPage(branch, division, item);
        await browser.Post("btUpdate", ("cmbDivision", other));
        using var db = Db();
        Assert.Equal(other, Run(db, "SELECT DivisionId FROM BranchDivisionItem WHERE BranchId = @B AND ItemId = @I", ("@B", branch), ("@I", item)));
    }
}
