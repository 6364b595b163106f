/*
 * Tests screens reached from admin's menu: a customer map, secondary sales, order dispatch,
 * pending orders, the invoice delivery list, a distributor division CSV import, target master,
 * volume performance, a dashboard's page methods, daily stock and sales favourites, and brand
 * launching. Each test seeds its rows through Run, or writes JSON files under the PROCLAIMZ_DATA
 * folder for the delivery list. It then drives the screen opened by Screen and matches whole rows
 * with Cells or reads inputs with Value. Names carry a short random tag, so that sums and lists
 * hold only the test's own rows.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 035's screens, each opened from the menu (Database/Data/ControlMaster.sql, 1350-1359). Where no built page
// makes the rows a screen reads, the tests write their own to the database stand-in, in years no other test uses.
public class Part035Tests
{
    const string Admin = "000000000000001";

    static void Run(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number of 7 to 10 digits, zero-padded to 15 characters, so int.Parse of it stays
    /// within int. Substring(9) keeps its last 6 characters for tags.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Passes the menu group's id, the screen button's id and the page to Browser.AdminOnScreen.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    /// <summary>
    /// Builds a row's cells as a pattern. Each value may sit in a font tag and have white space
    /// around it, and an empty value matches a blank cell.
    /// </summary>
    static string Cells(params string[] values) =>
        string.Join("", Array.ConvertAll(values, v => "<td[^>]*>\\s*(<font[^>]*>)?" + Regex.Escape(v) + "(</font>)?\\s*</td>"));

    // The value of the page's input of that name.
    static string Value(string page, string name) =>
        Regex.Match(Regex.Match(page, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public async Task CustomerOnGoogleMapListsTheCustomersPlaces()
    {
        var id = NewId();
        Run("INSERT INTO CustomerOnGoogleMap (CustomerId, Party, Latitude, Longitude) VALUES (@p0, @p1, 18.5204, 73.8567)", id, "035M" + id + " Shop");
        using var browser = await Screen("35.000", "1350.000", "CustomerOnGoogleMap.aspx");
        // The page carries the customer as JSON. The trailing 0? lets the coordinates print with
        // either seven or eight decimals.
        Assert.Matches("\"CustomerId\":\"" + id + "\",\"Party\":\"035M" + id + " Shop\",\"Latitude\":18.52040000?,\"Longitude\":73.85670000?", browser.Html);
    }

    // Two of admin's distributors sell in March 2034 (to the 20th) and March 2033; a sale after the date is not counted.
    [Fact]
    public async Task SecondarySalesShowsEachDistributorsMonthAgainstLastYear()
    {
        var tag = "035S" + NewId().Substring(9);
        string d1 = NewId(), d2 = NewId();
        // Each distributor is tied to admin through a fresh division.
        foreach (var (d, name) in new[] { (d1, " A"), (d2, " B") })
        {
            Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", d, tag + name);
            Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", d, NewId(), Admin);
        }
        // As on 20 March 2034, A sells 30 + 30 = 60 and B sells 40; B's 100 of the 21st comes
        // after the date. A year before, A has 10 and B has 30; B's 50 of 28 February falls before
        // March.
        foreach (var (d, date, qty) in new[] { (d1, "2034-03-01", 30), (d1, "2034-03-20", 30), (d2, "2034-03-10", 40), (d2, "2034-03-21", 100),
                     (d1, "2033-03-05", 10), (d2, "2033-03-20", 30), (d2, "2033-02-28", 50) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@p0, 'P035', @p1, @p2)", d, DateTime.Parse(date), qty);

        using var browser = await Screen("35.000", "1351.000", "SecondarySales.aspx");
        var page = await browser.Post("btnGenerate", ("txtDt", "20-Mar-2034"));
        Assert.Contains("SecondarySales as on 20-3-2034", page);
        // The header holds a blank, this year's date, last year's date, then the share of each
        // year.
        Assert.Matches(Cells(" ", "20-3-2034", "20-3-2033", "MTD%", "LYMTD%"), page);
        // A's share is 60 of the month's 100 = 60%, and last year 10 of 40 = 25%. B's shares below
        // are 40 of 100 and 30 of 40 = 75%.
        Assert.Matches(Cells(tag + " A", "60.00", "10.00", "60.00", "25.00"), page);
        Assert.Matches(Cells(tag + " B", "40.00", "30.00", "40.00", "75.00"), page);

        var file = Regex.Match(await browser.Post("btnExcel", ("txtDt", "20-Mar-2034")), "window.open\\('([^']*_Secondary_Sales_[^']*)'").Groups[1].Value;
        // The Excel file is HTML text, so the same cell pattern matches its UTF-8 body.
        Assert.Matches(Cells(tag + " A", "60.00", "10.00", "60.00", "25.00"), Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task SecondarySalesRunsNothingOnAMalformedDate()
    {
        using var browser = await Screen("35.000", "1351.000", "SecondarySales.aspx");
        // February 2034 has 28 days, so the date cannot be read, no report is built and Excel
        // stays disabled.
        var page = await browser.Post("btnGenerate", ("txtDt", "31-Feb-2034"));
        Assert.DoesNotContain("SecondarySales as on", page);
        Assert.Contains("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"btnExcel\"[^>]*>").Value);
    }
    // An order of one item (3 cases of 12 and 5 bottles at 100) is dispatched in part at another rate, with its invoice.
    [Fact]
    public async Task DispatchOrderProductsSavesTheDispatchAndTheInvoice()
    {
        string customer = NewId(), item = NewId(), tag = "035D" + customer.Substring(9);
        int order = Random.Shared.Next(1000000, int.MaxValue);
        Run("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Shop");
        Run("INSERT INTO PItem (ItemId, Item, BPC, IsActive) VALUES (@p0, @p1, 12, 1)", item, tag + " Item");
        // The order's entity is the customer's id as an int, without its leading zeros.
        Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime) VALUES (@p0, @p1, '2034-04-02')", order, int.Parse(customer));
        // 3 large and 5 small units at rate 100. With BPC 12, the line totals 3 × 12 + 5 = 41.
        Run("INSERT INTO SelrarenOrderDetails (OrderId, ItemId, LargeUnit, SmallUnit, Rate) VALUES (@p0, @p1, 3, 5, 100)", order, item);

        using var browser = await Screen("45.000", "1352.000", "DispatchOrderProducts.aspx");
        Assert.Contains("name=\"btnSave\"", browser.Html); // opened with no order: the form, no lines
        // Without an OrderNo, no grid line carries a DispatchQuantity box.
        Assert.DoesNotContain("DispatchQuantity", browser.Html);
        // The order number in the query string loads the order's date, customer, item and lines.
        var page = await browser.Open("DispatchOrderProducts.aspx?OrderNo=" + order);
        Assert.Contains("02-Apr-2034", page);
        Assert.Contains(tag + " Shop", page);
        Assert.Contains(tag + " Item", page);
        // The line shows 41 at 100.00, and 41 is proposed in the first grid row's dispatch box.
        Assert.Matches(Cells("41", "100.00"), page);
        Assert.Equal("41", Value(page, "gvProductDetails$ctl02$DispatchQuantity"));

        // Dispatches 30 of the 41 at 95, with an invoice number and date. The box names are those
        // of the grid's first row.
        await browser.Post("btnSave", ("txtInvoiceNo", tag + "/INV"), ("txtInvoiceDate", "05-Apr-2034"),
            ("gvProductDetails$ctl02$DispatchQuantity", "30"), ("gvProductDetails$ctl02$DispatchRate", "95"));
        // Reopened, the page shows the saved invoice and dispatch, with the rate given to two
        // decimals.
        page = await browser.Open("DispatchOrderProducts.aspx?OrderNo=" + order);
        Assert.Equal(tag + "/INV", Value(page, "txtInvoiceNo"));
        Assert.Equal("05-Apr-2034", Value(page, "txtInvoiceDate"));
        Assert.Equal("30", Value(page, "gvProductDetails$ctl02$DispatchQuantity"));
        Assert.Equal("95.00", Value(page, "gvProductDetails$ctl02$DispatchRate"));
    }

    [Fact]
    public async Task DispatchOrderProductsSaysWhenTheInvoiceDateIsWrong()
    {
        using var browser = await Screen("45.000", "1352.000", "DispatchOrderProducts.aspx");
        // No order is loaded and 31-Feb-2034 is no date. The page says the save failed and does
        // not close its window.
        var page = await browser.Post("btnSave", ("txtInvoiceNo", "035/INV"), ("txtInvoiceDate", "31-Feb-2034"));
        Assert.Contains("could not be saved", page);
        Assert.DoesNotContain("window.close()", page);
    }

    // Two orders of a distributor in admin's area: one placed in full, one still pending; the pending one is found and deleted.
    [Fact]
    public async Task OrderMasterFindsPendingOrdersAndDeletesThem()
    {
        // top is the area mapped to admin. area lists top in its parent path, which places the
        // dealer in area under admin.
        string top = NewId(), area = NewId(), dealer = NewId(), item = NewId(), o1 = NewId(), o2 = NewId(), p1 = NewId();
        var tag = "035O" + dealer.Substring(9);
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dealer, tag + " Dealer", area);
        foreach (var o in new[] { o1, o2 })
        {
            // Both orders share dates, dealer and contact. Only the remark, which carries the
            // order id, tells them apart.
            Run("INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate, DispatchDate, Remarks, Contact) VALUES (@p0, @p1, '2034-05-03', '2034-05-10', @p2, @p3)", o, dealer, tag + " " + o, tag + " Contact");
            Run("INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty, Date) VALUES (@p0, @p1, 10, '2034-05-03')", o, item);
        }
        // o1 gets a placed order for its full 10, so it is no longer pending. o2 gets none.
        Run("INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date, Remarks) VALUES (@p0, @p1, '1', '2034-05-04', '')", p1, o1);
        Run("INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 10)", p1, item);

        using var browser = await Screen("45.000", "1353.000", "OrderMaster.aspx");
        Assert.Contains("<option value=\"" + dealer + "\">" + tag + " Dealer</option>", browser.Html);
        // Option 1 lists pending orders: only o2, with 0 in its last cell.
        var page = await browser.Post("btnSearch", ("ddlDistributor", dealer), ("txtIndentDate", "03-May-2034"), ("ddlOption", "1"));
        Assert.Matches(Cells(tag + " Dealer", "03 May 2034", "10 May 2034", tag + " " + o2, tag + " Contact", "0"), page);
        Assert.DoesNotContain(tag + " " + o1, page);

        // Ticks the first row of the pending list, which is o2's, and deletes it.
        await browser.Post("btnDelete", ("ddlDistributor", dealer), ("txtIndentDate", "03-May-2034"), ("ddlOption", "1"), ("dgOrder$ctl02$ChkOrder", "on"));
        // Option 0 lists o1 with 1 in its last cell, and o2 no longer appears.
        page = await browser.Post("btnSearch", ("ddlDistributor", dealer), ("txtIndentDate", "03-May-2034"), ("ddlOption", "0"));
        Assert.Matches(Cells(tag + " Dealer", "03 May 2034", "10 May 2034", tag + " " + o1, tag + " Contact", "1"), page);
        Assert.DoesNotContain(tag + " " + o2, page);
    }
    [Fact]
    public async Task OrderMasterDeleteBeforeASearchKeepsTheScreen()
    {
        using var browser = await Screen("45.000", "1353.000", "OrderMaster.aspx");
        // Delete with no list shown keeps the page and its search button.
        Assert.Contains("name=\"btnSearch\"", await browser.Post("btnDelete"));
    }
    // Admin's invoices in the claims service: two yet to be uploaded in March 2034 and one uploaded; an invoice of
    // April and a claim are not listed.
    [Fact]
    public async Task PODMasterListsTheInvoicesYetToBeUploaded()
    {
        var tag = "035P" + NewId().Substring(9);
        // The listing reads JSON files from the pod folder under PROCLAIMZ_DATA. Path.Combine
        // throws if the variable is unset.
        var folder = System.IO.Path.Combine(Environment.GetEnvironmentVariable("PROCLAIMZ_DATA"), "pod");
        System.IO.Directory.CreateDirectory(folder);
        // Each entry gives n, Type, UploadedType and date. 1 and 2 are March invoices yet to be
        // uploaded; 3 is uploaded, 4 is from April and 5 is a claim.
        foreach (var (n, type, uploaded, date) in new[] { (1, 1, 1, "2034-03-20"), (2, 1, 1, "2034-03-02"), (3, 1, 2, "2034-03-05"), (4, 1, 1, "2034-04-01"), (5, 2, 1, "2034-03-06") })
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, $"{tag}-{n}.json"),
                $"{{\"UniqueKey\":\"{tag}K{n}\",\"Type\":{type},\"DistributorId\":\"{Admin}\",\"UploadedType\":{uploaded},\"VoucherNumber\":\"{tag}/{n}\",\"VoucherDate\":\"{date}\",\"ClaimFromDate\":\"{date}\",\"Distributor\":\"{tag} Claim\",\"Customerid\":\"{n}\",\"CustomerName\":\"{tag} Shop {n}\"}}");

        using var browser = await Screen("45.000", "1354.000", "PODMaster.aspx");
        // Lists invoices yet to be uploaded from 1 to 31 March 2034.
        var page = await browser.Post("btnGo", ("POD", "rbtnInvoice"), ("Upload", "rbtnYetToBeUploaded"), ("txtFromDate", "01-Mar-2034"), ("txtToDate", "31-Mar-2034"));
        // Sorted by date: row 1 is invoice 2 of 2 March, linked to PODDetails by its key, and row
        // 2 is invoice 1 of 20 March.
        Assert.Matches("<td>1</td><td><b><a [^>]*PODDetails.aspx\\?key=" + tag + "K2[^>]*> " + tag + "/2</a></b></td><td>02-03-2034</td><td>" + tag + " Shop 2</td>", page);
        Assert.Matches("<td>2</td><td><b><a [^>]*> " + tag + "/1</a></b></td><td>20-03-2034</td><td>" + tag + " Shop 1</td>", page);
        foreach (var n in new[] { 3, 4, 5 }) Assert.DoesNotContain(tag + " Shop " + n, page);
    }

    [Fact]
    public async Task PODMasterRefusesAFromDateAfterTheToDate()
    {
        using var browser = await Screen("45.000", "1354.000", "PODMaster.aspx");
        // From 31 March to 1 March: the page refuses the range.
        var page = await browser.Post("btnGo", ("POD", "rbtnInvoice"), ("Upload", "rbtnYetToBeUploaded"), ("txtFromDate", "31-Mar-2034"), ("txtToDate", "01-Mar-2034"));
        Assert.Contains("From Date should be less then To Date", page);
    }

    // An invoice found in March 2035, then a search of April that finds nothing: March's list is not shown again.
    [Fact]
    public async Task PODMasterShowsNothingWhenASecondSearchFindsNothing()
    {
        var tag = "035Q" + NewId().Substring(9);
        var folder = System.IO.Path.Combine(Environment.GetEnvironmentVariable("PROCLAIMZ_DATA"), "pod");
        System.IO.Directory.CreateDirectory(folder);
        // One invoice yet to be uploaded, dated 20 March 2035.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, tag + ".json"),
            $"{{\"UniqueKey\":\"{tag}K\",\"Type\":1,\"DistributorId\":\"{Admin}\",\"UploadedType\":1,\"VoucherNumber\":\"{tag}/1\",\"VoucherDate\":\"2035-03-20\",\"ClaimFromDate\":\"2035-03-20\",\"Distributor\":\"{tag} Claim\",\"Customerid\":\"1\",\"CustomerName\":\"{tag} Shop\"}}");

        using var browser = await Screen("45.000", "1354.000", "PODMaster.aspx");
        Assert.Contains(tag + " Shop", await browser.Post("btnGo", ("POD", "rbtnInvoice"), ("Upload", "rbtnYetToBeUploaded"), ("txtFromDate", "01-Mar-2035"), ("txtToDate", "31-Mar-2035")));
        // April finds nothing, and the grid found for March must not be shown again.
        Assert.DoesNotContain(tag + " Shop", await browser.Post("btnGo", ("POD", "rbtnInvoice"), ("Upload", "rbtnYetToBeUploaded"), ("txtFromDate", "01-Apr-2035"), ("txtToDate", "30-Apr-2035")));
    }
    // The template is downloaded; a file of two distributors' divisions and salesmen is validated, then saved.
    [Fact]
    public async Task DistributorDivisionSalesmanCSVValidatesAndSavesAFile()
    {
        string d1 = NewId(), d2 = NewId(), division = NewId();
        using var browser = await Screen("30.000", "1355.000", "DistributorDivisionSalesmanCSV.aspx");
        // Downloads the template first. Its one line is the header row that the upload expects.
        var file = Regex.Match(await browser.Post("btnDownloadCSV"), "window.open\\('([^']*_DistributorDivisionSalesmanCSV_[^']*)'").Groups[1].Value;
        Assert.Equal("DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer", Encoding.UTF8.GetString(await browser.Download(file)).Trim());

        // The first row writes d1 without its leading zeros and the second writes d2 with them.
        // Both are checked below by the padded id.
        var csv = $"DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer\r\n{int.Parse(d1)},{division},{Admin},1,0\r\n{d2},{division},{Admin},0,1\r\n";
        // Validate takes the file. Insert then saves what was validated without the file being
        // posted again.
        Assert.Contains("CSV File is valid file.", await browser.PostFilesCheckedRadios("btnValidateCSV", ("fupImportCSV", "035dds" + d1 + ".csv", Encoding.ASCII.GetBytes(csv))));
        Assert.Contains("Data saved successfully", await browser.Post("btnInsertCSV"));
        // The file's AutoMailDumper column is checked here in the table's AutoDumpMailer column.
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionSalesman WHERE DistributorId = @p0 AND DivisionId = @p1 AND UserId = @p2 AND AutoDumpMailer = 1 AND AutoNewPartyMailer = 0", d1, division, Admin)));
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionSalesman WHERE DistributorId = @p0 AND AutoDumpMailer = 0 AND AutoNewPartyMailer = 1", d2)));
    }

    // The verification template (its own radio button) is downloaded, filled in and saved as the distributor's validated division.
    [Fact]
    public async Task DistributorDivisionVerificationCSVSavesAFileFromItsTemplate()
    {
        string d1 = NewId(), division = NewId();
        using var browser = await Screen("30.000", "1355.000", "DistributorDivisionSalesmanCSV.aspx");
        // Imitates the radio button's postback: __EVENTTARGET names rbDisDivVerification, and the
        // Template group is set to it.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbDisDivVerification"), ("Template", "rbDisDivVerification"));
        // The verification template downloads under its own file name.
        var file = Regex.Match(await browser.PostFilesCheckedRadios("btnDownloadCSV"), "window.open\\('([^']*_DistributorDivisionVerificationCSV_[^']*)'").Groups[1].Value;
        var template = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Equal("DistributorId,DivisionId,IsValidated,ValidatedFromDate", template.Trim());
        // Adds one row to the template's header: d1 without its leading zeros, validated from 1
        // April 2034.
        var csv = template + $"{int.Parse(d1)},{division},1,2034-04-01\r\n";
        // The file is posted under the downloaded file's path as its name.
        Assert.Contains("CSV File is valid file.", await browser.PostFilesCheckedRadios("btnValidateCSV", ("fupImportCSV", file, Encoding.ASCII.GetBytes(csv))));
        // Insert is posted with the verification template still chosen.
        Assert.Contains("Data saved successfully", await browser.Post("btnInsertCSV", ("Template", "rbDisDivVerification")));
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionVerification WHERE DistributorId = @p0 AND DivisionId = @p1 AND IsValidated = 1", d1, division)));
    }

    // A salesman file validated, then the verification template chosen before Insert: the file is not saved as verifications.
    [Fact]
    public async Task DistributorDivisionSalesmanCSVSavesNothingWhenTheTemplateIsSwitchedAfterValidating()
    {
        string d1 = NewId(), division = NewId();
        using var browser = await Screen("30.000", "1355.000", "DistributorDivisionSalesmanCSV.aspx");
        var csv = $"DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer\r\n{d1},{division},{Admin},1,0\r\n";
        Assert.Contains("CSV File is valid file.", await browser.PostFilesCheckedRadios("btnValidateCSV", ("fupImportCSV", "035ddssw" + d1 + ".csv", Encoding.ASCII.GetBytes(csv))));
        // Switches to the verification template after a salesman file has been validated.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbDisDivVerification"), ("Template", "rbDisDivVerification"));
        // Insert under the new template must not report success.
        Assert.DoesNotContain("Data saved successfully", await browser.Post("btnInsertCSV", ("Template", "rbDisDivVerification")));
        // No verification row exists for d1.
        Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionVerification WHERE DistributorId = @p0", d1)));
    }

    // A validated file saved, then Insert clicked again: its rows are saved once.
    [Fact]
    public async Task DistributorDivisionSalesmanCSVSavesAValidatedFileOnce()
    {
        string d1 = NewId(), division = NewId();
        using var browser = await Screen("30.000", "1355.000", "DistributorDivisionSalesmanCSV.aspx");
        var csv = $"DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer\r\n{d1},{division},{Admin},1,0\r\n";
        Assert.Contains("CSV File is valid file.", await browser.PostFilesCheckedRadios("btnValidateCSV", ("fupImportCSV", "035ddsonce" + d1 + ".csv", Encoding.ASCII.GetBytes(csv))));
        Assert.Contains("Data saved successfully", await browser.Post("btnInsertCSV"));
        // A second Insert with no new file.
        await browser.Post("btnInsertCSV");
        // d1 still has one row, so the second Insert added none.
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionSalesman WHERE DistributorId = @p0", d1)));
    }

    [Fact]
    public async Task DistributorDivisionSalesmanCSVRefusesARowWithoutASalesman()
    {
        var d1 = NewId();
        using var browser = await Screen("30.000", "1355.000", "DistributorDivisionSalesmanCSV.aspx");
        // The UserId field of the only row is empty.
        var csv = $"DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer\r\n{d1},{NewId()},,1,0\r\n";
        var page = await browser.PostFilesCheckedRadios("btnValidateCSV", ("fupImportCSV", "035ddsbad" + d1 + ".csv", Encoding.ASCII.GetBytes(csv)));
        Assert.Contains("Invalid CSV file", page);
        // The error grid names the action, row 1, the field and the reason.
        Assert.Matches(Cells("Insert", "1", "UserId", "Blank user Id"), page);
        // Insert stays disabled, and nothing of d1 is saved.
        Assert.Contains("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"btnInsertCSV\"[^>]*>").Value);
        Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DistributorDivisionSalesman WHERE DistributorId = @p0", d1)));
    }
    // Two targets of one name, one a secondary target of April-June 2034, one primary of 2033; the secondary one is
    // found by name and period, and exported.
    [Fact]
    public async Task TargetMasterFindsTargetsAndExportsThem()
    {
        string t1 = NewId(), t2 = NewId(), tag = "035T" + t1.Substring(9);
        // Level '2' shows as Secondary, with classification BRAND. t2 is level '1' and has no
        // classification.
        Run("INSERT INTO TargetMaster (Id, Name, DistributionLevel, Classification, TargetOf) VALUES (@p0, @p1, '2', 'BRAND', '1')", t1, tag + " Summer");
        Run("INSERT INTO TargetMaster (Id, Name, DistributionLevel, Classification, TargetOf) VALUES (@p0, @p1, '1', '', '1')", t2, tag + " Year");
        // t1 has two periods. The listing shows it from the earliest start to the latest end, 1
        // April to 30 June 2034.
        Run("INSERT INTO TargetDetails (TargetMasterId, FromDate, ToDate) VALUES (@p0, '2034-04-01', '2034-04-30'), (@p0, '2034-05-01', '2034-06-30')", t1);
        Run("INSERT INTO TargetDetails (TargetMasterId, FromDate, ToDate) VALUES (@p0, '2033-04-01', '2034-03-31')", t2);

        using var browser = await Screen("10.000", "1356.000", "TargetMaster.aspx");
        // A search by the tag from 1 April 2034 finds t1. t2 ends on 31 March 2034, before that
        // date.
        var page = await browser.Post("btnGo", ("txtTargetName", tag), ("txtFromDt", "01-Apr-2034"));
        Assert.Matches(">" + tag + " Summer</a></td>" + Cells("Secondary", "BRAND", "01/04/2034", "30/06/2034"), page);
        Assert.DoesNotContain(tag + " Year", page);

        // The export answers a window.open script, and its file is downloaded.
        var file = Regex.Match(await browser.Post("Export", ("txtTargetName", tag), ("txtFromDt", "01-Apr-2034")), "window.open\\('([^']*_TargetMaster_[^']*)'").Groups[1].Value;
        var sheet = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains(tag + " Summer", sheet);
        Assert.Contains("30/06/2034", sheet);
    }

    [Fact]
    public async Task ExportToTextHoldsTheTargetsFound()
    {
        string tag = "035X" + NewId().Substring(9);
        // No Id is given. The details row finds the new target by its name.
        Run("INSERT INTO TargetMaster (Name, DistributionLevel, Classification, TargetOf) VALUES (@p0, '2', 'BRAND', '1')", tag + " Summer");
        Run("INSERT INTO TargetDetails (TargetMasterId, FromDate, ToDate) SELECT Id, '2034-04-01', '2034-04-30' FROM TargetMaster WHERE Name = @p0", tag + " Summer");
        using var browser = await Screen("10.000", "1356.000", "TargetMaster.aspx");
        Assert.Contains(tag + " Summer", await browser.Post("btnGo", ("txtTargetName", tag)));
        // Text answers with the file itself rather than a window.open link.
        var file = Encoding.UTF8.GetString(await browser.PostForFile("Text", ("txtTargetName", tag)));
        Assert.Contains(tag + " Summer", file);
        Assert.Contains("Target Master", file);
    }

    [Fact]
    public async Task TargetMasterRefusesAMalformedDate()
    {
        using var browser = await Screen("10.000", "1356.000", "TargetMaster.aspx");
        // February 2034 has no 31st.
        Assert.Contains("Invalid Date, Enter date in 'dd-MMM-yyyy' format", await browser.Post("btnGo", ("txtFromDt", "31-Feb-2034")));
    }
    // A distributor of admin's area, in a region, sells two brands this month and two months ago; a sale of a year
    // before is outside the twelve months.
    [Fact]
    public async Task VolumePerformanceShowsEachBrandsMonthsAndExportsThem()
    {
        string top = NewId(), area = NewId(), region = NewId(), dealer = NewId(), i1 = NewId(), i2 = NewId();
        var tag = "035V" + dealer.Substring(9);
        // The area gets its region in AreaLevelMaster, and the dealer also carries the RegionId.
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, @p1, @p2, @p3)", area, tag + " Area", region, tag + " Region");
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, top);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p2)", area, tag + " Area", top + "," + area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dealer, tag + " Dealer", area, region);
        // Each item is its own brand: BrandId reuses @p0 and @p3, the item ids.
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p0, @p2, 1), (@p3, @p4, @p3, @p5, 1)", i1, tag + " I1", tag + " A", i2, tag + " I2", tag + " B");
        // The first day of the current month. Each sale is dated on the first day of a month.
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        // Brand A sells 11 this month and 7 two months back; brand B sells 5 and 3. A's 100 of
        // twelve months back falls outside the twelve columns, which start eleven months back.
        foreach (var (item, date, qty) in new[] { (i1, month, 11), (i1, month.AddMonths(-2), 7), (i2, month, 5), (i2, month.AddMonths(-2), 3), (i1, month.AddMonths(-12), 100) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'P035', @p1, @p2, @p3)", dealer, date, item, qty);

        using var browser = await Screen("35.000", "1357.000", "VolumePerformance.aspx");
        Assert.Contains("Region : ", browser.Html);
        // Choosing the region posts back and fills the distributor list with the dealer.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlState"), ("ddlState", region));
        Assert.Contains("<option value=\"" + dealer + "\">" + tag + " Dealer</option>", page);
        page = await browser.Post("btnGo", ("ddlState", region), ("lstDistributor", dealer));
        // Month headings use English abbreviations whatever the machine's culture.
        string Col(DateTime m) => m.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
        // The first month column is the month eleven months back.
        Assert.Contains("<td> " + Col(month.AddMonths(-11)) + "</td>", page);
        // The page merges a distributor's cells that hold the same value from row to row (its name, the empty months).
        const string Zero = "<td align=left rowspan= \"2\" >0.00</td>";
        // A's row holds the region, the dealer merged over two rows and the brand. Then come nine
        // empty months (eleven back to three back), 7 two months back, an empty last month and 11
        // this month: twelve months in all.
        Assert.Matches("<td align=left>" + tag + " Region</td><td align=left rowspan= \"2\" >" + tag + " Dealer</td><td align=left>" + tag + " A</td>(" + Zero + "){9}<td align=left>7.00</td>" + Zero + "<td align=left>11.00</td></tr>", page);
        // B's row keeps only its region, brand and its two months with sales. Its other cells are
        // covered by those merged down from A's row.
        Assert.Contains("<tr class='TableCell'><td align=left>" + tag + " Region</td><td align=left>" + tag + " B</td><td align=left>3.00</td><td align=left>5.00</td></tr>", page);

        // An image button posts its click point as .x and .y fields.
        var file = Regex.Match(await browser.Post("ImageButton1", ("ddlState", region), ("lstDistributor", dealer), ("ImageButton1.x", "3"), ("ImageButton1.y", "4")),
            "window.open\\('([^']*_VolumePerformanceReport_[^']*)'").Groups[1].Value;
        var sheet = Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains("Volume Performance Report", sheet);
        Assert.Contains("Distributor : " + tag + " Dealer", sheet);
        Assert.Contains("<td align=left>" + tag + " B</td><td align=left>3.00</td><td align=left>5.00</td>", sheet);
    }

    [Fact]
    public async Task VolumePerformanceAsksForADistributor()
    {
        using var browser = await Screen("35.000", "1357.000", "VolumePerformance.aspx");
        // Go is posted with no distributor selected.
        Assert.Contains("Please select Distributor", await browser.Post("btnGo"));
    }
    // Admin's distributors in two regions sell a brand last month (300 and 100 in value); the dashboard's page method
    // answers each region's sales and share.
    [Fact]
    public async Task DashboardNewUIGraphAnswersEachRegionsShareOfTheBrand()
    {
        string brand = NewId(), item = NewId(), tag = "035G" + brand.Substring(9);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        // The 10th of last month. In January 2025, for instance, this is 10 December 2024, and
        // month becomes DEC-2024.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 10).AddMonths(-1);
        foreach (var (region, qty) in new[] { (" North", 30), (" South", 10) })
        {
            string area = NewId(), dealer = NewId();
            Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region, State) VALUES (@p0, @p1, @p2, @p3, @p4)", area, tag + " Area", NewId(), tag + region, tag + " State");
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dealer, tag + " Dealer", area);
            Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", dealer, NewId(), Admin);
            // Value is quantity times price: North 30 × 10 = 300, South 10 × 10 = 100.
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'P035', @p1, @p2, @p3, 10)", dealer, day, item, qty);
        }
        var month = day.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant();

        using var browser = await Screen("40.000", "1358.000", "DashboardNewUIGraph.aspx");
        Assert.Contains("<option value=\"" + month + "\">" + month + "</option>", browser.Html);
        Assert.Contains("<option value=\"" + brand + "\">" + tag + " Brand</option>", browser.Html);
        // Calls the page method with a JSON body. BrandList is a comma-led list of brand ids.
        var json = await browser.PostBody("DashboardNewUIGraph.aspx/JsonforFourReagion", "application/json; charset=utf-8", "{\"pmonth\":\"" + month + "\",\"BrandList\":\"," + brand + "\"}");
        // The answer's d property is itself a JSON string, so it is parsed twice.
        var regions = JsonDocument.Parse(JsonDocument.Parse(json).RootElement.GetProperty("d").GetString()).RootElement;
        Assert.Equal(2, regions.GetArrayLength());
        Assert.Equal(tag + " North", regions[0].GetProperty("Region_Data").GetString());
        Assert.Equal(300.0, regions[0].GetProperty("sales").GetDouble());
        // North is 300 of 400 = 75.00% and South 100 of 400 = 25.00%, both given as text.
        Assert.Equal("75.00", regions[0].GetProperty("AcutualPercentage").GetString());
        Assert.Equal(tag + " South", regions[1].GetProperty("Region_Data").GetString());
        Assert.Equal("25.00", regions[1].GetProperty("AcutualPercentage").GetString());
    }

    // The states of one region, then of another: the second region's state keeps its name (not 'Others').
    [Fact]
    public async Task DashboardNewUIGraphAnswersTheStatesOfARegionAfterAnotherRegions()
    {
        string brand = NewId(), item = NewId(), tag = "035S" + brand.Substring(9);
        Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Item", brand, tag + " Brand");
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 10).AddMonths(-1);
        foreach (var region in new[] { " North", " South" })
        {
            string area = NewId(), dealer = NewId();
            Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region, State) VALUES (@p0, @p1, @p2, @p3, @p4)", area, tag + " Area", NewId(), tag + region, tag + region + " State");
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dealer, tag + " Dealer", area);
            Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", dealer, NewId(), Admin);
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'P035', @p1, @p2, 10, 10)", dealer, day, item);
        }
        var month = day.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant();

        using var browser = await Screen("40.000", "1358.000", "DashboardNewUIGraph.aspx");
        // Regions first, then North's states, so the South query runs after another region's.
        await browser.PostBody("DashboardNewUIGraph.aspx/JsonforFourReagion", "application/json; charset=utf-8", "{\"pmonth\":\"" + month + "\",\"BrandList\":\"," + brand + "\"}");
        await browser.PostBody("/DashboardNewUIGraph.aspx/StatewiseGraph", "application/json; charset=utf-8", "{\"pmonth\":\"" + month + "\",\"pRegion\":\"" + tag + " North\"}");
        var json = await browser.PostBody("/DashboardNewUIGraph.aspx/StatewiseGraph", "application/json; charset=utf-8", "{\"pmonth\":\"" + month + "\",\"pRegion\":\"" + tag + " South\"}");
        var states = JsonDocument.Parse(JsonDocument.Parse(json).RootElement.GetProperty("d").GetString()).RootElement;
        // South's only state is listed under its own name.
        Assert.Equal(tag + " South State", states[0].GetProperty("Region_Data").GetString());
    }

    [Fact]
    public async Task DashboardNewUIGraphAnswersZeroWithoutABrand()
    {
        using var browser = await Screen("40.000", "1358.000", "DashboardNewUIGraph.aspx");
        // With no month and an empty brand list, the method answers the string 0 instead of a
        // list.
        var json = await browser.PostBody("DashboardNewUIGraph.aspx/JsonforFourReagion", "application/json; charset=utf-8", "{\"pmonth\":\"Select Month\",\"BrandList\":\"\"}");
        Assert.Equal("0", JsonDocument.Parse(json).RootElement.GetProperty("d").GetString());
    }

    // Daily Stock And Sales (155's copy of 035's screen): Add To Favourite after a Generate keeps its dates and the brand chosen.
    [Fact]
    public async Task DailyStockAndSalesAddsTheGeneratedChoiceToFavourites()
    {
        string user = NewId(), dist = NewId(), brand = NewId(), tag = "P35F" + dist.Substring(9);
        // A user of Type 3 with a DistributorMaster row. The distributor id is the value posted in
        // cmbDistributor.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 3, 1); INSERT INTO DistributorMaster (Id, UserId) VALUES (@p2, @p0)", user, tag + " Dist", dist);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'brand', @p1, @p1)", brand, tag + " Brand");
        using var browser = await Screen("35.000", "3550.000", "DailyStockAndSales.aspx");
        // The brand's checkbox name is found by its value, which is the brand's name.
        var box = Regex.Match(browser.Html, $"name=\"(ChkBrand\\$\\d+)\" value=\"{tag} Brand\"").Groups[1].Value;
        await browser.Post("btnGenerate", ("cmbDistributor", dist), ("txtFromDate", "10-Mar-2035"), ("txtToDate", "11-Mar-2035"), (box, tag + " Brand"));
        // Add To Favourite posts the dates and the distributor, but not the brand box.
        var page = await browser.Post("btnAddFavourite", ("cmbDistributor", dist), ("txtFromDate", "10-Mar-2035"), ("txtToDate", "11-Mar-2035"));
        var href = Regex.Match(page, "location.href=\"([^\"]*)\"").Groups[1].Value;
        // The link joins the from date, to date, distributor and quoted brand with underscores. So
        // the brand ticked at Generate was kept.
        Assert.Contains($"selection=2035-03-10_2035-03-11_{dist}_\"'{tag} Brand'\"_''&", System.Net.WebUtility.UrlDecode(href));
    }

    // A brand with items (PItem, ItemMaster, ItemDetails); BrandLaunching opened, the brand chosen (all its items
    // ticked), the Party group added to the rows (PARTY, PARTYCODE) and PARTY to the order by.
    static async Task<Browser> BrandLaunchingReady(string brand, string tag, params string[] items)
    {
        // Items are named A, B, ... after the tag, and DisplayOrder counts from 1 in the same
        // order.
        for (int i = 0; i < items.Length; i++)
        {
            Run("INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p0, @p1, @p2, @p3)", items[i], tag + " " + (char)('A' + i), brand, tag + " Brand");
            Run("INSERT INTO ItemMaster (Id, Name, DisplayOrder) VALUES (@p0, @p1, @p2)", items[i], tag + " " + (char)('A' + i), i + 1);
            Run("INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p0, 'Brand', @p1)", items[i], brand);
        }
        var browser = await Screen("35.000", "9350.000", "BrandLaunching.aspx");
        // Posts the brand list's auto postback.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBrand"), ("ddlBrand", brand));
        await browser.Post("btnAddRows", ("ddlBrand", brand), ("lstGroup", "PARTY,PARTYCODE"));
        await browser.Post("btnOrderBy", ("ddlBrand", brand), ("lstRows", "PARTY"));
        return browser;
    }

    // January 2041 is the launch period, then two months. Alpha buys A twice (the second bill is a repeat) and B in
    // January, A in February and B in March; Zulu buys B in January; Yankee only in February, so it is no launch outlet.
    [Fact]
    public async Task BrandLaunchingTracksLaunchOutletsFirstAndRepeatPurchases()
    {
        var tag = "035B" + NewId().Substring(9);
        string brand = NewId(), a = NewId(), b = NewId(), dealer = NewId();
        // The dealer is tied to admin, and the sales below go through it.
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", dealer, NewId(), Admin);
        var parties = new System.Collections.Generic.Dictionary<string, string>();
        foreach (var name in new[] { "Alpha", "Yankee", "Zulu" })
        {
            parties[name] = NewId();
            Run("INSERT INTO PCustomer (CustomerId, Party, ERPCode) VALUES (@p0, @p1, @p2)", parties[name], tag + " " + name, "C" + name);
        }
        // Alpha buys A 10 + 5 = 15 and B 4 in January, 19 in all; its 20 January bill of A is also
        // January's repeat of 5. February has A 7 and March has B 3. Zulu buys B 6 in January, and
        // Yankee's only sale is in February.
        foreach (var (party, item, date, qty) in new[] { ("Alpha", a, "2041-01-05", 10), ("Alpha", a, "2041-01-20", 5), ("Alpha", b, "2041-01-10", 4),
                     ("Alpha", a, "2041-02-03", 7), ("Alpha", b, "2041-03-15", 3), ("Zulu", b, "2041-01-25", 6), ("Yankee", a, "2041-02-10", 9) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, 'P035', @p1, @p2, @p3, @p4)",
                dealer, DateTime.Parse(date), parties[party], item, qty);

        using var browser = await BrandLaunchingReady(brand, tag, a, b);
        // A January 2041 launch with two further months gives repeat columns for January, February
        // and March.
        var page = await browser.Post("btnGenerate", ("ddlBrand", brand), ("lblFromDt", "01-Jan-2041"), ("lblToDt", "31-Jan-2041"), ("txtNoOfMonths", "2"));
        Assert.Contains("<b>REPEAT JAN</b>", page);
        Assert.Contains("<b>REPEAT FEB 2041</b>", page);
        Assert.Contains("<b>REPEAT MAR 2041</b>", page);
        // Alpha's launch cells are 15, 4 and 19. Its repeats are January 5, 0, 5; February 7, 0,
        // 7; and March 0, 3, 3.
        Assert.Matches(Cells(tag + " Alpha", "CAlpha", "15.00", "4.00", "19.00", "5.00", "0.00", "5.00", "7.00", "0.00", "7.00", "0.00", "3.00", "3.00"), page);
        Assert.Matches(Cells(tag + " Zulu", "CZulu", "0.00", "6.00", "6.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00"), page);
        // Yankee bought nothing in the launch month, so it has no row.
        Assert.DoesNotContain(tag + " Yankee", page);
        // Rows follow the PARTY order by, so Alpha comes before Zulu.
        Assert.True(page.IndexOf(tag + " Alpha") < page.IndexOf(tag + " Zulu"));
        var file = Regex.Match(await browser.Post("btnExportExcel", ("ddlBrand", brand), ("lblFromDt", "01-Jan-2041"), ("lblToDt", "31-Jan-2041"), ("txtNoOfMonths", "2")),
            "window.open\\('([^']*_NewBrandLaunching_[^']*)'").Groups[1].Value;
        // The Excel file holds Alpha's launch cells.
        Assert.Matches(Cells(tag + " Alpha", "CAlpha", "15.00", "4.00", "19.00"), Encoding.UTF8.GetString(await browser.Download(file)));
    }

    // The rows moved to PARTYCODE, PARTY: the report has both, the outlet's code and its name.
    [Fact]
    public async Task BrandLaunchingReportsEveryRowControlWhateverItsOrder()
    {
        var tag = "035B" + NewId().Substring(9);
        string brand = NewId(), a = NewId(), dealer = NewId(), party = NewId();
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", dealer, NewId(), Admin);
        Run("INSERT INTO PCustomer (CustomerId, Party, ERPCode) VALUES (@p0, @p1, @p2)", party, tag + " Alpha", "C" + tag);
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, 'P035', '2042-01-05', @p1, @p2, 10)", dealer, party, a);

        using var browser = await BrandLaunchingReady(brand, tag, a);
        // Moves PARTYCODE above PARTY in the rows list.
        await browser.Post("btnRowsUP", ("ddlBrand", brand), ("lstRows", "PARTYCODE"));
        var page = await browser.Post("btnGenerate", ("ddlBrand", brand), ("lblFromDt", "01-Jan-2042"), ("lblToDt", "31-Jan-2042"), ("txtNoOfMonths", "1"));
        // The code's cell comes before the name, followed by the 10 sold.
        Assert.Matches(Cells("C" + tag, tag + " Alpha", "10.00"), page);
    }

    [Fact]
    public async Task BrandLaunchingAsksForTheDates()
    {
        var tag = "035B" + NewId().Substring(9);
        string brand = NewId();
        using var browser = await BrandLaunchingReady(brand, tag, NewId());
        // No launch dates are posted.
        var page = await browser.Post("btnGenerate", ("ddlBrand", brand), ("txtNoOfMonths", "2"));
        Assert.Contains("Select Date", page);
    }
}
