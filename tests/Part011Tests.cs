using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 011: Retail Master Listing (Reports), the customers of a salesman filtered by their groups, status and
// creation dates. No page in the build makes salesmen or customers, so the tests write their own to the database stand-in.
public class Part011Tests
{
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static void Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    static async Task<Browser> OpenReport()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('RetailMasterListingReport.aspx')", await browser.Post("Btn-1110.000"));
        await browser.Open("RetailMasterListingReport.aspx");
        return browser;
    }

    [Fact]
    public async Task ListsTheSalesmansActiveRetailersOfTheGroupCreatedInTheDates()
    {
        // Ids as the program makes them (digits, a number that fits an int).
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        string salesman = ("0111" + tag).PadLeft(15, '0'), group = "0112" + tag;
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", salesman), ("@Name", "011 Salesman " + tag));
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Parent)", ("@Id", salesman), ("@Parent", Admin));
            // In the group, active, in March: listed. Another group; inactive; created in April: not listed.
            foreach (var (k, groupId, active, created) in new[] { (1, group, 1, "2024-03-05"), (2, "0113" + tag, 1, "2024-03-05"), (3, group, 0, "2024-03-06"), (4, group, 1, "2024-04-10") })
            {
                var id = "011" + k + tag;
                Run(conn, "INSERT INTO PCustomer (CustomerId, Party, CustomerGroup, CustomerGroupId, IsActive, CreationDate) VALUES (@Id, @Party, @Group, @GroupId, @Active, @Created)",
                    ("@Id", id), ("@Party", $"011 Shop{k} {tag}"), ("@Group", "011 Group " + groupId), ("@GroupId", groupId), ("@Active", active), ("@Created", DateTime.Parse(created)));
                Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@Id, 'D1', @User)", ("@Id", id), ("@User", salesman));
            }
        }

        using var browser = await OpenReport();
        Assert.Contains($"<option value=\"{salesman}\">011 Salesman {tag}</option>", browser.Html);
        Assert.Contains("<option value=\"CUSTOMERGROUP\">Customer Group</option>", browser.Html);

        // The filter lists its values; Add puts the chosen one in the list.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "CUSTOMERGROUP"));
        Assert.Contains($"<option value=\"{group}\">011 Group {group}</option>", page);
        page = await browser.Post("btnAddCriteria", ("ddlCriteria", "CUSTOMERGROUP"), ("ddlValue", group));
        Assert.Contains($"Customer Group:  011 Group {group}", page);

        page = await browser.Post("btnGo", ("ddUser", salesman), ("ddlStatus", "1"), ("txtFromDt", "01-Mar-2024"), ("txtToDt", "31-Mar-2024"));
        Assert.Contains($"011 Shop1 {tag}", page);
        Assert.DoesNotContain($"011 Shop2 {tag}", page);
        Assert.DoesNotContain($"011 Shop3 {tag}", page);
        Assert.DoesNotContain($"011 Shop4 {tag}", page);
        Assert.Contains("05 Mar 2024", page);
        Assert.Contains("<td>Customer Group</td>", page);  // the column's control id shown by its name
        // The creation dates between the two dates, loaded once the To date changed.
        Assert.Contains("<option value=\"\">Select Create Date</option>", page);

        Assert.Contains($"011 Shop1 {tag}", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText", ("ddUser", salesman), ("ddlStatus", "1"))));  // Text sends the list
        page = await browser.Post("btnExcel", ("ddUser", salesman), ("ddlStatus", "1"));
        var file = Regex.Match(page, @"window\.open\('(ManualExcelsheet/[^']*)'").Groups[1].Value;
        Assert.NotEqual("", file);
        var sheet = await browser.Open(file);
        Assert.Contains($"011 Shop1 {tag}", sheet);
        Assert.DoesNotContain($"011 Shop4 {tag}", sheet);
    }

    [Fact]
    public async Task AddWithoutAValueAddsNoFilter()
    {
        using var browser = await OpenReport();
        var page = await browser.Post("btnAddCriteria", ("ddlCriteria", "CUSTOMERGROUP"));
        Assert.Contains("<option selected=\"selected\" value=\"Select Value\">Select Value</option>", page);
        Assert.Matches("<select[^>]*name=\"lstCriteria\"[^>]*>\\s*</select>", page);
    }
}
