using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 019: the Wall Bay Report (Reports) of one outlet's wall bay, opened with the user's login, password, the
// asset and the outlet in its address (as a link to it carries them). No page in the build
// makes outlets, wall bays or sales, so the test writes its own to the database stand-in.
public class Part019Tests
{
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

    static string Id() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task ShowsTheWallBayAndItsOutletsSalesOfBothYears()
    {
        string tag = Random.Shared.Next(10000000, 99999999).ToString(), outletUser = Id(), salesman = Id(), area = Id(),
            outlet = Id(), asset = Id(), item = Id(), premium = Id();
        int year = DateTime.Now.Year;
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO UserMaster (Id, Name, Address, Type, IsActive) VALUES (@Id, @Name, @Address, 5, 1)", ("@Id", outletUser), ("@Name", "019 Outlet " + tag), ("@Address", "019 Street " + tag));
            Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", salesman), ("@Name", "019 Salesman " + tag));
            Run(conn, "INSERT INTO AreaLevelMaster (AreaId, Area, City, State) VALUES (@Id, '019 Area', @City, '019 State')", ("@Id", area), ("@City", "019 City " + tag));
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, CustomerClass, AreaId, UserId, IsActive) VALUES (@Id, @Party, 'Civil', @Area, @User, 1)", ("@Id", outlet), ("@Party", "019 Shop " + tag), ("@Area", area), ("@User", outletUser));
            Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@Id, 'D1', @User)", ("@Id", outlet), ("@User", salesman));
            Run(conn, "INSERT INTO AssetMaster (Id, AssetNo, IsActive) VALUES (@Id, @No, 1)", ("@Id", asset), ("@No", "019WB" + tag));
            Run(conn, "INSERT INTO PWallBay (AssetId, AssetAllocatedFromDate, CustomerId, WallBayDescription, WallBaySize, ExistingWOWConverted, DiscontinuedWOWConverted, NewWallBayOutlet, MonthlyPayout, ReasonVolume, ReasonMarketShare, ReasonImage) VALUES (@Id, @Date, @Outlet, '019 Wall Bay', 12, 'Yes', 'No', 'No', 1500, 'Yes', 'No', 'Yes')",
                ("@Id", asset), ("@Date", new DateTime(year, 1, 15)), ("@Outlet", outlet));
            Run(conn, "INSERT INTO PItem (ItemId, Item, Major) VALUES (@Id, '019 Item', 'Regular')", ("@Id", item));
            Run(conn, "INSERT INTO PItem (ItemId, Item, Major) VALUES (@Id, '019 Premium Item', 'Premium')", ("@Id", premium));
            // January: 40 the year before; 45 + 15 (premium) this year, in two bills.
            foreach (var (voucher, date, itemId, qty) in new[] { ("019A" + tag, new DateTime(year - 1, 1, 10), item, 40m), ("019B" + tag, new DateTime(year, 1, 10), item, 45m), ("019C" + tag, new DateTime(year, 1, 20), premium, 15m) })
                Run(conn, "INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@V, @D, @C, @I, @Q)", ("@V", voucher), ("@D", date), ("@C", outlet), ("@I", itemId), ("@Q", qty));
        }

        using var browser = new Browser();
        var page = await browser.Open($"SelrarenWallBayReport.aspx?userid=admin&password=admin&assetid={asset}&outletid={outlet.TrimStart('0')}");
        Assert.Contains("019 Shop " + tag, page);
        Assert.Contains("019 Street " + tag, page);
        Assert.Contains("019 City " + tag, page);
        Assert.Contains("019 Salesman " + tag, page);
        Assert.Contains("019WB" + tag, page);
        Assert.Contains($"15-01-{year}", page);
        Assert.Contains("Volume,Image", page);  // the reasons marked Yes
        Assert.Matches("id=\"Label1\">50(\\.0+)?<", page);  // January 60 against 40
        // The sales table: the header with both years, then January's 40 and 60 and this year's running total.
        Assert.Matches($">Month/Year<.*>{year - 1}<.*>{year}<", page);
        Assert.Matches(">Jan</span></td><td[^>]*><span class=\"labelData\">40(\\.0+)?</span></td><td[^>]*><span class=\"labelData\">60(\\.0+)?</span></td><td[^>]*><span class=\"labelData\">60(\\.0+)?<", page);
        Assert.Matches($"LoadLineChart\\('\\[\\{{type:`line`,name:`{year - 1}`,dataPoints:\\[\\{{ x:new Date\\(2018, 00, 01\\), y:40", page);
        // The outlet's KPIs: two bills this year, growth 50%, premium 15 of 60.
        Assert.Contains("Effective Coverage", page);
        Assert.Matches($"<td class='tblstyle'>{year}</td> <td class='tblstyle'>1</td> <td class='tblstyle'>2</td>", page);
        Assert.Matches("<td class='tblstyle'>60(\\.0+)?</td> <td class='tblstyle'>15(\\.0+)?</td> <td class='tblstyle'>25(\\.0+)?</td>", page);
    }

    [Fact]
    public async Task AWrongPasswordShowsNoReport()
    {
        using var browser = new Browser();
        var page = await browser.Open("SelrarenWallBayReport.aspx?userid=admin&password=wrong&assetid=1&outletid=1");
        Assert.Contains("Not Authoriesed User. Please Contact to admin", page);
        Assert.DoesNotContain("LoadLineChart('", page);
    }

    [Fact]
    public async Task FromTheMenuWithoutAnOutletFindsNoRecord()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-35.000");
        Assert.Contains("go('SelrarenWallBayReport.aspx')", await browser.Post("Btn-1190.000"));
        Assert.Contains("Record not found.", await browser.Open("SelrarenWallBayReport.aspx"));
    }
}
