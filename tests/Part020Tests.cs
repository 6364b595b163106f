/*
 * Exercises four pages through a logged-in browser after writing the rows they read straight into
 * SalesDB. Each test opens a connection with Db, inserts through Run under random NewId keys, and
 * closes the connection before the browser is used. It then drives the page by posting form
 * fields, as a real submit or auto-postback would, and checks the returned HTML, a downloaded file
 * or a stored row. The two Excel-object tests both write the same StoredProcedureWhereClause row
 * and delete it again in a finally block, so that row is shared state between them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 020: User Item Classification Master (Masters), YTD Availability (Reports), Sales Additional Details (the
// pop-up of a sales voucher, on the Transactions menu until its opener is built) and Export Report With Excel Object
// (Reports). No page in the build makes users, item classifications, outlets or sales, so the tests write theirs to
// the database stand-in.
public class Part020Tests
{
    /// <summary>
    /// User id that seeded salesmen are parented to in OrganizationTree and ParentIdList, so the
    /// administrator's pages are expected to list them.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Opens a new connection on each call, using the port from SQL_PORT or 1433 when unset;
    /// callers own the connection and dispose it.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Executes one statement and returns the first column of the first row, or null when there is
    /// none; inserts ignore the result, while the voucher test compares it directly.
    /// </summary>
    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        // AddWithValue infers each parameter's SQL type from its CLR value, so DateTime values go
        // in as dates and strings as text.
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Next excludes int.MaxValue, so the number has 7 to 10 digits and is left-padded with zeros
    /// to 15 characters, e.g. 1234567 becomes 000000001234567; ids are random, not guaranteed
    /// unique.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Logged in, the group's tile, then the screen's tile, which sends the browser to the page.
    static Task<Browser> FromTheMenu(string group, string screen, string url) => Browser.AdminOnScreen(group, screen, url);

    // A salesman (type 1) under the administrator, in an area of its own.
    static string MakeSalesman(SqlConnection conn, string name)
    {
        string user = NewId(), area = NewId();
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@Id, 'AREA', @Name)", ("@Id", area), ("@Name", name + " Area"));
        Run(conn, "INSERT INTO UserMaster (Id, Name, Type, EmailId, AreaId) VALUES (@Id, @Name, 1, 'x@y.z', @Area)", ("@Id", user), ("@Name", name), ("@Area", area));
        // Without this parent link to Admin, the new user would not sit under the logged-in
        // administrator in the tree the tests rely on.
        Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Admin)", ("@Id", user), ("@Admin", Admin));
        return user;
    }

    [Fact]
    public async Task UserItemClassificationsAreListedForTheChosenUser()
    {
        string user, major = NewId(), name = "020 Salesman " + NewId();
        using (var conn = Db())
        {
            user = MakeSalesman(conn, name);
            Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@Id, 'MAJOR', @Name)", ("@Id", major), ("@Name", "020 Major " + major));
            Run(conn, "INSERT INTO PItem (ItemId, Item, MajorId, Major) VALUES (@Id, '020 Item', @Major, @Name)", ("@Id", NewId()), ("@Major", major), ("@Name", "020 Major " + major));
            // The classification row ties the salesman to the MAJOR group and this major's id, and
            // the PItem row gives that id its display name.
            Run(conn, "INSERT INTO UserItemClassification (Type, UserId, GroupId, ClassificationId) VALUES (1, @User, 'MAJOR', @Major)", ("@User", user), ("@Major", major));
        }
        using var browser = await FromTheMenu("10.000", "1200.000", "UserItemClassificationMaster.aspx");
        Assert.Contains($"<option value=\"{user}\">{name}</option>", browser.Html);
        Assert.Contains("<option value=\"MAJOR\">Major</option>", browser.Html);

        // Posting __EVENTTARGET as ddlClassification imitates the drop-down's auto-postback, after
        // which ddlClassificationValue is expected to offer the major.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlClassification"), ("ddlClassification", "MAJOR"));
        Assert.Contains($"<option value=\"{major}\">020 Major {major}</option>", page);
        // The search result is expected to show the user, the major and the area name made in
        // MakeSalesman.
        page = await browser.Post("btSearch", ("ddlUsers", user), ("ddlClassificationValue", major));
        Assert.Contains(name, page);
        Assert.Contains("020 Major " + major, page);
        Assert.Contains(name + " Area", page);
        Assert.Contains("020 Major " + major, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Export", ("ddlUsers", user), ("ddlClassificationValue", major))));  // Export sends the list
    }

    [Fact]
    public async Task YTDAvailabilityCountsTheOutletsThatBoughtEachBrand()
    {
        string user, division = NewId(), brand = NewId(), item = NewId(), name = "020 Executive " + NewId();
        string brandName = "020 Brand " + brand;
        using (var conn = Db())
        {
            user = MakeSalesman(conn, name);
            Run(conn, "INSERT INTO PItem (ItemId, Item, DivisionId, BrandId, Brand) VALUES (@Id, '020 Item', @Division, @Brand, @Name)", ("@Id", item), ("@Division", division), ("@Brand", brand), ("@Name", brandName));
            // Three outlets of the executive; two bought the brand this month, one of them twice.
            var outlets = new[] { NewId(), NewId(), NewId() };
            foreach (var outlet in outlets)
            {
                Run(conn, "INSERT INTO PCustomer (CustomerId, Party) VALUES (@Id, '020 Outlet')", ("@Id", outlet));
                // ParentIdList holds Admin then the salesman, comma-separated, and every outlet
                // shares the same division.
                Run(conn, "INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, ParentIdList) VALUES (@Id, @Division, @User, @List)",
                    ("@Id", outlet), ("@Division", division), ("@User", user), ("@List", Admin + "," + user));
            }
            // Three sale rows dated today fall in the current month: outlets[0] twice and
            // outlets[1] once, so counting distinct outlets gives 2, not 3.
            foreach (var outlet in new[] { outlets[0], outlets[0], outlets[1] })
                Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('020', 'V1', @Date, @Customer, @Item, 5)",
                    ("@Date", DateTime.Today), ("@Customer", outlet), ("@Item", item));
        }
        using var browser = await FromTheMenu("35.000", "1201.000", "YTDAvailability.aspx");
        // The executive drop-down is expected to show the salesman's name in upper case.
        Assert.Contains($"<option value=\"{user}\">{name.ToUpper()}</option>", browser.Html);

        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUser"), ("ddlUser", user));
        Assert.Contains($"<option value=\"{brand}\">{brandName}</option>", page);
        page = await browser.Post("btnGenerate", ("ddlUser", user), ("ddlBrand", brand));
        // Formatted with the invariant culture, so the month's abbreviation does not depend on the
        // machine's locale.
        string month = DateTime.Today.ToString("MMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Contains(month, page);
        // Two of three outlets: this month 2, the year so far 2, 66.67 %.
        Assert.Matches($"<td align=left>{brandName}</td>(<td align=right>[0-9]+</td>)*<td align=right>2</td><td align=right>2</td><td align=right>66.67</td>", page);
        // The export answers with a window.open script; the regex captures the .xls path
        // containing _YTDAvailability_, which is then downloaded and its sheet text searched.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExportExcel", ("ddlUser", user), ("ddlBrand", brand)), @"window\.open\('([^']*_YTDAvailability_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains(">" + brandName + "<", Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task YTDAvailabilityWithoutAnExecutiveIsRefused()
    {
        using var browser = await FromTheMenu("35.000", "1201.000", "YTDAvailability.aspx");
        // Posting the drop-down's placeholder text as the executive is what triggers the refusal.
        var page = await browser.Post("btnGenerate", ("ddlUser", "Select Executive"));
        Assert.Contains("Please select valid Executive.", page);
    }

    [Fact]
    public async Task SalesAdditionalDetailsAreSavedForTheVoucher()
    {
        // Substring(8) keeps the last seven characters of the 15-character id, so the voucher is
        // 020V plus seven digits.
        string voucher = "020V" + NewId().Substring(8), surgeon = NewId();
        using var browser = await FromTheMenu("45.000", "1202.000", "SalesAdditionalDetailsPopup.aspx");
        // The popup is opened with its query string directly, and the page is expected to echo the
        // ID passed there.
        await browser.Open($"SalesAdditionalDetailsPopup.aspx?ID={voucher}&CustomerCode=C1&Name=020+Customer&CustomerId=1");
        Assert.Contains(voucher, browser.Html);

        // hdfSurgeonId is a hidden field, so the surgeon's id is posted directly rather than
        // chosen.
        var page = await browser.Post("btnUpdate", ("hdfSurgeonId", surgeon), ("txtRemark", "020 remark"));
        // A successful save answers with a script that closes the popup window.
        Assert.Contains("self.window.close()", page);
        using var conn = Db();
        Assert.Equal("020 remark", Run(conn, "SELECT Remark FROM SalesAdditionalDetails WHERE VoucherNumber = @V AND SurgeonId = @S", ("@V", voucher), ("@S", surgeon)));
    }

    [Fact]
    public async Task SalesAdditionalDetailsWithNothingChosenAskForIt()
    {
        using var browser = await FromTheMenu("45.000", "1202.000", "SalesAdditionalDetailsPopup.aspx");
        // No hdfSurgeonId is posted, only a remark, and the page answers with the message checked
        // below.
        var page = await browser.Post("btnUpdate", ("txtRemark", "020 only a remark"));
        Assert.Contains("Add Remark.", page);
    }

    [Fact]
    public async Task ExportReportWithExcelObjectOpens()
    {
        using var browser = await FromTheMenu("35.000", "1203.000", "ExportReportWithExcelObject.aspx");
        Assert.Contains("id=\"Button1\"", browser.Html);
    }

    // Its Export runs the sales analysis of the criterion that the page names (StoredProcedureWhereClause's row
    // 0000000000000012017Oct27063537, here this test's distributor) into a workbook in site/UnknownPartyList, whose
    // first rows the page's titles and heading overwrite, and answers.
    [Fact]
    public async Task ExportReportWithExcelObjectWritesTheWorkbook()
    {
        string dist = NewId(), voucher = "020X" + NewId().Substring(8), criterion = "0000000000000012017Oct27063537";
        using (var conn = Db())
        {
            // The distributor id is reused as the division id, and the row links the distributor
            // to Admin.
            Run(conn, "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, @D, @U)", ("@D", dist), ("@U", Admin));
            // Five vouchers with suffixes 1 to 5; the check looks for the fifth because the first
            // rows of the workbook are overwritten.
            for (int i = 1; i <= 5; i++)
                Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@D, @V, '2020-01-15', 3)", ("@D", dist), ("@V", voucher + i));
            // Deleting first lets the insert succeed even when an earlier run left the row behind;
            // the where clause limits the analysis to this test's distributor.
            Run(conn, "DELETE FROM StoredProcedureWhereClause WHERE Id = @Id; INSERT INTO StoredProcedureWhereClause (Id, WhereClause) VALUES (@Id, @W)",
                ("@Id", criterion), ("@W", "WHERE Sales.DistributorId = '" + dist + "'"));
        }
        // The finally removes the criterion row whatever the assertions do, so the next test's
        // insert starts from nothing.
        try
        {
            using var browser = await FromTheMenu("35.000", "1203.000", "ExportReportWithExcelObject.aspx");
            // Two seconds are subtracted so that a file stamped just before the post still counts;
            // both sides of the comparison are in UTC.
            var start = DateTime.UtcNow.AddSeconds(-2);
            Assert.Contains("id=\"Button1\"", await browser.Post("Button1"));
            // Only workbooks written since start are read, so files from earlier runs in the
            // folder are ignored.
            var written = System.IO.Directory.GetFiles(System.IO.Path.Combine(Browser.SiteFolder(), "UnknownPartyList"), "*_UnknownPartyListExcel_*.xlsx")
                .Where(f => System.IO.File.GetLastWriteTimeUtc(f) >= start).Select(f => Browser.SheetText(System.IO.File.ReadAllBytes(f)));
            // Passes when any new sheet holds the fifth voucher between the '>' and '<' that
            // delimit a cell.
            Assert.Contains(written, sheet => sheet.Contains(">" + voucher + "5<"));
        }
        finally
        {
            using var conn = Db();
            Run(conn, "DELETE FROM StoredProcedureWhereClause WHERE Id = @Id", ("@Id", criterion));
        }
    }

    // Voucher numbers of 20 digits, more than a long holds, go into the workbook as they are instead of ending the export.
    [Fact]
    public async Task ExportReportWithExcelObjectKeepsVoucherNumbersLongerThanALong()
    {
        // '1', then the 15-character id, then '000' makes 19 digits, and the suffix 1 to 5 makes
        // 20, beyond long.MaxValue's 19 digits.
        string dist = NewId(), voucher = "1" + NewId() + "000", criterion = "0000000000000012017Oct27063537";
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, @D, @U)", ("@D", dist), ("@U", Admin));
            for (int i = 1; i <= 5; i++)
                Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@D, @V, '2020-01-15', 3)", ("@D", dist), ("@V", voucher + i));
            Run(conn, "DELETE FROM StoredProcedureWhereClause WHERE Id = @Id; INSERT INTO StoredProcedureWhereClause (Id, WhereClause) VALUES (@Id, @W)",
                ("@Id", criterion), ("@W", "WHERE Sales.DistributorId = '" + dist + "'"));
        }
        try
        {
            using var browser = await FromTheMenu("35.000", "1203.000", "ExportReportWithExcelObject.aspx");
            var start = DateTime.UtcNow.AddSeconds(-2);
            // Unlike the previous test, the page's answer is not checked; only the written
            // workbook is.
            await browser.Post("Button1");
            var written = System.IO.Directory.GetFiles(System.IO.Path.Combine(Browser.SiteFolder(), "UnknownPartyList"), "*_UnknownPartyListExcel_*.xlsx")
                .Where(f => System.IO.File.GetLastWriteTimeUtc(f) >= start).Select(f => Browser.SheetText(System.IO.File.ReadAllBytes(f)));
            Assert.Contains(written, sheet => sheet.Contains(">" + voucher + "5<"));
        }
        finally
        {
            using var conn = Db();
            Run(conn, "DELETE FROM StoredProcedureWhereClause WHERE Id = @Id", ("@Id", criterion));
        }
    }
}
