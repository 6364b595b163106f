/*
 * Tests the journey plan import page end to end. Each test writes its own executive, retailer or
 * distributor rows directly into SQL Server, then opens the page through its menu tile. It
 * downloads the page's CSV template and posts that header, plus data rows, back as a file upload.
 * Db opens a fresh connection for each use, and Run executes one parameterised statement on it.
 * The weekday test reads the saved plan dates back and compares them with the calendar. The error
 * test checks that a missing file and an unknown executive are reported and that nothing is saved.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 025: MJP Import CSV (Imports) gives a journey plan template and imports executives' monthly journey plans
// from a CSV file, each row checked first. No page in the build makes executives, retailers or distributors, so the
// test writes its own to the database stand-in.
public class Part025Tests
{
    /// <summary>
    /// Opens a new connection on each call, with the port taken from SQL_PORT when set and 1433
    /// otherwise; the caller disposes it.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Binds each (name, value) pair as a parameter whose type is inferred from the value, and
    /// returns ExecuteScalar's result: the first column of the first row, or null when no row comes
    /// back.
    /// </summary>
    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Draws from 1000000 up to int.MaxValue - 1 and left-pads with zeros to 15 characters, so
    /// 1234567 becomes 000000001234567.
    /// </summary>
    static string Id() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Asserts that the tile emits the page's go() call before opening the page, so a tile leading
    /// elsewhere fails at this step.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('MJPImportCSV.aspx')", await browser.Post("Btn-1250.000"));
        await browser.Open("MJPImportCSV.aspx");
        return browser;
    }

    /// <summary>
    /// Joins the lines with CRLF and adds one more CRLF, so the last row ends like the others;
    /// Csv("h", "r") gives h, CR, LF, r, CR, LF.
    /// </summary>
    static byte[] Csv(params string[] lines) => Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");

    // The page's own template for the plan type and month chosen (the page keeps the month for the upload), through
    // the link the page gives: its header line.
    static async Task<string> Template(Browser browser, string planType, DateTime month)
    {
        // Sends the month as its three-letter invariant-culture name, so the posted value does not
        // depend on the machine's culture.
        var page = await browser.Post("btnDownload", ("PlanType", planType),
            ("ddlMonth", month.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture)), ("ddlYear", month.Year.ToString()));
        Assert.Contains("CSV Template has been downloaded successfully.", page);
        // Takes the first .csv link under ManualExcelsheet; TrimEnd then drops trailing line
        // breaks, so the header goes back into Csv as a single line.
        var link = Regex.Match(page, "href=\"(ManualExcelsheet/[^\"]*\\.csv)\"").Groups[1].Value;
        return Encoding.ASCII.GetString(await browser.Download(link)).TrimEnd();
    }

    [Fact]
    public async Task WeekdayPlanIsSavedForEveryThatWeekdayOfTheMonth()
    {
        string executive = Id(), retailer = Id(), distributor = Id();
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, '025 Executive', 2, 1)", ("@Id", executive));
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@Id, '025 Shop', 1)", ("@Id", retailer));
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@Id, '025 Distributor', 1)", ("@Id", distributor));
        }
        using var browser = await FromTheMenu();
        var month = DateTime.Today.AddMonths(2);  // the last month the lists offer: all its days are ahead

        // The weekday plan's template as downloaded, filled in: the retailer on Mondays, the distributor on Thursdays.
        var template = await Template(browser, "radioButtonWeekDayWise", month);
        // The uploaded file starts with the template's own header line, so any columns the page
        // puts there are sent back unchanged.
        var page = await browser.PostFiles("btnValidateImport", ("fupImportCSV", "025plan.csv",
            Csv(template, $"{executive},Mon,R,{retailer}", $"{executive},Thu,D,{distributor}")));
        Assert.Contains("CSV File data Saved Sucessfully", page);
        // Exactly two rows must carry the valid tick, meaning each row passed its own check before
        // the save.
        Assert.Equal(2, Regex.Matches(page, "&#10004;</span></td><td style='text-align: left;'>Valid<").Count);

        // Lists every date of the plan month; filtering it to one weekday gives, for a 31-day
        // month that starts on a Monday, the Mondays 1, 8, 15, 22 and 29.
        var days = Enumerable.Range(1, DateTime.DaysInMonth(month.Year, month.Month)).Select(d => new DateTime(month.Year, month.Month, d));
        using (var conn = Db())
            foreach (var (type, id, weekday) in new[] { ("2", retailer, DayOfWeek.Monday), ("1", distributor, DayOfWeek.Thursday) })
            {
                // Reads one entity's planned dates for this executive, with MonthYear matched as
                // the first of the month; here EntityType 2 pairs with the retailer and 1 with the
                // distributor.
                using var cmd = new SqlCommand("SELECT d.PlannedDate FROM MJPMasterDetails d JOIN MJPMaster m ON m.ID = d.MJPMasterID " +
                    "WHERE m.ExecutiveID = @Executive AND m.MonthYear = @Month AND d.EntityType = @Type AND d.EntityTypeID = @Id ORDER BY d.PlannedDate", conn);
                cmd.Parameters.AddWithValue("@Executive", executive);
                cmd.Parameters.AddWithValue("@Month", new DateTime(month.Year, month.Month, 1));
                cmd.Parameters.AddWithValue("@Type", type);
                cmd.Parameters.AddWithValue("@Id", id);
                using var reader = cmd.ExecuteReader();
                var planned = new System.Collections.Generic.List<DateTime>();
                while (reader.Read()) planned.Add(reader.GetDateTime(0));
                // Equal on sequences needs the same dates in the same order, so a missing, extra
                // or repeated date fails.
                Assert.Equal(days.Where(d => d.DayOfWeek == weekday), planned);
            }
    }

    [Fact]
    public async Task MissingFileAndUnknownExecutiveAreReported()
    {
        string executive = Id(), retailer = Id();
        using (var conn = Db())
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@Id, '025 Shop', 1)", ("@Id", retailer));
        using var browser = await FromTheMenu();
        // An empty file name with zero bytes is posted the way a form with no chosen file would
        // send it.
        Assert.Contains("Please Select the File to Validate And Import", await browser.PostFiles("btnValidateImport", ("fupImportCSV", "", Array.Empty<byte>())));

        var month = DateTime.Today.AddMonths(2);
        // The date-wise template takes a full dd-MMM-yyyy date in each row instead of a weekday.
        var template = await Template(browser, "radioButtonDateWise", month);
        var page = await browser.PostFiles("btnValidateImport", ("fupImportCSV", "025plan.csv",
            Csv(template, $"{executive},{month.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)},R,{retailer}")));
        // Only the retailer was inserted and the executive id never was, so the row fails on the
        // executive.
        Assert.Contains("&#10008;</span></td><td style='text-align: left;'>Invalid Executive Id<", page);
        Assert.Contains("CSV file Data is invalid", page);
        Assert.DoesNotContain("Saved Sucessfully", page);
        using (var conn = Db())
            Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM MJPMaster WHERE ExecutiveID = @Id", ("@Id", executive))));
    }
}
