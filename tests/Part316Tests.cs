/*
 * These xUnit tests drive one group of web screens through a logged-in `Browser`: swapping devices
 * and users, outlet attributes, the TSM universe import and summary, the live sales and MJP
 * exception reports, the session criteria page and the calendar popup. Each test writes its own
 * uniquely tagged rows through `Db.Positional`, where `@p0`, `@p1`… take the extra arguments in
 * order. It then opens the screen with `Browser.AdminOnScreen`, posts the page's buttons, and
 * checks the returned HTML, downloaded files or database rows. Most tests undo the rows or files
 * that other screens would list in a `finally` block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 316, each page from the start: Swap Device (Administration 4920, opened with the user and device it swaps from),
// Outlet Attributes Details (Masters 4921), TSM Universe Target (Imports 4922), TSM Summary (Reports 4923), Live Sales
// Salesmanwise Report (Reports 4924), MJP Exception Report (Reports 4925), Report Criteria Tables (Reports 4926) and the
// date picker popup CalPop (Administration 4927). The tests write their own rows to the database stand-in.
public class Part316Tests
{
    const string Admin = "000000000000001";
    /// <summary>
    /// Draws a number from 1000000 up to, but not including, `int.MaxValue` and left-pads it with
    /// zeros to the 15 characters the id columns take, so 1234567 becomes "000000001234567"; ids
    /// are random, not unique, so tests rely on collisions being unlikely.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    /// <summary>
    /// Appends seven random digits to the prefix, so names a test inserts can be found in a page
    /// full of other rows and do not match an earlier run's.
    /// </summary>
    static string Tag(string prefix) => prefix + Random.Shared.Next(1000000, 9999999);
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);
    /// <summary>
    /// Formats a date as two-digit day, abbreviated month name and four-digit year using the
    /// invariant culture, so the month name does not depend on the machine's locale; this is the
    /// form typed into the screens' date boxes.
    /// </summary>
    static string Month(DateTime day) => day.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

    // Two users, each allotted a device: the one swapped from and the one swapped with.
    static (string From, string To, string FromImei, string ToImei) Devices(string tag)
    {
        // The IMEIs carry an "I" prefix so they cannot equal a user id drawn from the same `Id15`
        // range.
        string from = Id15(), to = Id15(), fromImei = "I" + Id15(), toImei = "I" + Id15();
        // Each user is active with type 2, owns one `AssetMaster` device and has an activity row
        // with `ActivityId` 1; the swap tests later count `ActivityId` 3 rows to see what the swap
        // logged.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p2, 2, 1), (@p1, @p3, 2, 1);" +
            " INSERT INTO AssetMaster (Id, UserId, Imei, AssetName) VALUES (@p4, @p0, @p6, @p8), (@p5, @p1, @p7, @p9);" +
            " INSERT INTO AssetActivityDetails (AssetId, UserId, ImeiNO, ActivityId) VALUES (@p4, @p0, @p6, 1), (@p5, @p1, @p7, 1)",
            from, to, tag + " From", tag + " To", Id15(), Id15(), fromImei, toImei, tag + " Device A", tag + " Device B");
        return (from, to, fromImei, toImei);
    }

    [Fact]
    public async Task SwapDeviceGivesTheUserTheOtherUsersDeviceAndLogsBoth()
    {
        string tag = Tag("316D");
        var (from, to, fromImei, toImei) = Devices(tag);
        // The screen is first reached with empty query values to pass the menu check, and the real
        // user, IMEI and escaped user name are opened next in the same session.
        using var browser = await Screen("60.000", "4920.000", "SwapDevice.aspx?UserId=&DeviceId=&UserName=");
        var page = await browser.Open($"SwapDevice.aspx?UserId={from}&DeviceId={fromImei}&UserName={Uri.EscapeDataString(tag + " From")}");
        // The other user and his device must appear as drop-down options, which shows the page
        // lists swap candidates other than the user it was opened for.
        Assert.Contains($"<option value=\"{to}\">{tag} To</option>", page);
        Assert.Contains($"<option value=\"{toImei}\">{tag} Device B</option>", page);
        Assert.Contains("Device Swap Successfully", await browser.Post("btnSwapDevice", ("ddlDeviceTo", toImei)));
        // After the swap each user's `AssetMaster` row holds the other's IMEI, so a one-sided
        // update would fail one of these two checks.
        Assert.Equal(toImei, Sql("SELECT Imei FROM AssetMaster WHERE UserId = @p0", from));
        Assert.Equal(fromImei, Sql("SELECT Imei FROM AssetMaster WHERE UserId = @p0", to));
        // Exactly two `ActivityId` 3 rows across both users: one entry for each side of the swap.
        Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM AssetActivityDetails WHERE UserId IN (@p0, @p1) AND ActivityId = 3", from, to)));
    }

    [Fact]
    public async Task SwapDeviceHandsTheUsersDeviceToTheOtherUserAndTakesHis()
    {
        string tag = Tag("316U");
        var (from, to, fromImei, toImei) = Devices(tag);
        using var browser = await Screen("60.000", "4920.000", "SwapDevice.aspx?UserId=&DeviceId=&UserName=");
        await browser.Open($"SwapDevice.aspx?UserId={from}&DeviceId={fromImei}&UserName={Uri.EscapeDataString(tag + " From")}");
        // Here the user, not the device, is exchanged: each IMEI's `AssetMaster` row is moved to
        // the other user, the reverse of the device swap's column change.
        Assert.Contains("User Swap Successfully", await browser.Post("btnUserSwap", ("ddlUserTo", to)));
        Assert.Equal(from, Sql("SELECT UserId FROM AssetMaster WHERE Imei = @p0", toImei));
        Assert.Equal(to, Sql("SELECT UserId FROM AssetMaster WHERE Imei = @p0", fromImei));
    }

    [Fact]
    public async Task OutletAttributesDetailsShowsTheOutletAndSavesItsOwnerAndFacilities()
    {
        string tag = Tag("316O"), customer = Id15(), user = Id15();
        // The attribute id is an `int` rather than a 15-character id because it is also used to
        // build the `rbList_` radio field name posted on save.
        int attribute = Random.Shared.Next(1000000, int.MaxValue);
        Sql("INSERT INTO UserMaster (Id, Name, Address, Telephone) VALUES (@p0, @p2, @p3, '5550316');" +
            " INSERT INTO PCustomer (CustomerId, Party, UserId, LICENCENO) VALUES (@p1, @p2, @p0, @p4); INSERT INTO CustomerDetails (CustomerId) VALUES (@p1);" +
            " INSERT INTO OutletAttributeMaster (ID, Description) VALUES (@p5, @p6)",
            user, customer, tag + " Outlet", tag + " Street", "L" + tag, attribute, tag + " Fridge");
        try
        {
            using var browser = await Screen("10.000", "4921.000", "OutletAttributesDetails.aspx");
            // Every `OutletAttributeMaster` row shows on the page as a choice, so the new
            // attribute must be listed before anything is posted.
            Assert.Contains(tag + " Fridge", browser.Html);
            // The hidden customer id and the typed customer name are posted together to load the
            // outlet, whose address and licence number should then be shown.
            var page = await browser.Post("btnCallMethod", ("hdfCustomerid", customer), ("txtCustomerCode", tag + " Outlet"));
            Assert.Contains(tag + " Street", page);
            Assert.Contains("L" + tag, page);
            // A non-numeric owner phone is refused with a message; the next post repeats the save
            // with digits and one attribute answered.
            Assert.Contains("Please enter numeric values in Owner Phone", await browser.Post("btnSave", ("txtOwnerName", "Owner " + tag), ("txtOPhone", "phone")));
            Assert.Contains("Record Saved Successfully", await browser.Post("btnSave", ("txtOwnerName", "Owner " + tag), ("txtOPhone", "98316"), ("rbList_" + attribute, "true")));
            Assert.Equal("Owner " + tag, Sql("SELECT OwnerName FROM Outlets WHERE CustomerId = @p0", customer));
            // Choosing true on the attribute's radio list is stored as value 1 in
            // `OutletsAttributeDetails`, reached through the outlet row the save created for this
            // customer.
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT d.Value FROM OutletsAttributeDetails d INNER JOIN Outlets o ON o.Id = d.OutletId WHERE o.CustomerId = @p0 AND d.AttributeId = @p1", customer, attribute)));
        }
        finally { Sql("DELETE FROM OutletAttributeMaster WHERE ID = @p0", attribute); }
    }

    // A customer with no outlet row, opened after one that has it: the first's PAN and choices are not saved to him.
    [Fact]
    public async Task OutletAttributesDetailsSavesNoneOfThePreviousCustomersChoicesToTheNext()
    {
        string tag = Tag("316P"), first = Id15(), next = Id15(), user = Id15();
        Sql("INSERT INTO UserMaster (Id, Name, Address, Telephone) VALUES (@p0, @p3, 'Street', '5550316');" +
            " INSERT INTO PCustomer (CustomerId, Party, UserId) VALUES (@p1, @p3, @p0), (@p2, @p4, @p0); INSERT INTO CustomerDetails (CustomerId) VALUES (@p1), (@p2);" +
            " INSERT INTO Outlets (CustomerId, OwnerName, PAN, RiskCategory, ListedOnMenu, Ownership, Sourcing) VALUES (@p1, 'Owner', @p5, 'High', 'Yes', 'Owned', 'Distributor')",
            user, first, next, tag + " First", tag + " Next", "PAN" + tag);
        using var browser = await Screen("10.000", "4921.000", "OutletAttributesDetails.aspx");
        // Loading the first customer shows his stored PAN, which puts the page's fields into that
        // customer's state before the next one is loaded.
        Assert.Contains("PAN" + tag, await browser.Post("btnCallMethod", ("hdfCustomerid", first), ("txtCustomerCode", tag + " First")));
        // The next customer has no `Outlets` row, so the page must drop the first customer's PAN
        // when he is loaded.
        Assert.DoesNotContain("PAN" + tag, await browser.Post("btnCallMethod", ("hdfCustomerid", next), ("txtCustomerCode", tag + " Next")));
        Assert.Contains("Record Saved Successfully", await browser.PostFilesCheckedRadios("btnSave"));
        // `ISNULL` turns each missing column into an empty string, so the concatenation is empty
        // only if every one of the five fields was saved as NULL or empty for the second customer.
        Assert.Equal("", Convert.ToString(Sql("SELECT ISNULL(PAN, '') + ISNULL(RiskCategory, '') + ISNULL(ListedOnMenu, '') + ISNULL(Ownership, '') + ISNULL(Sourcing, '') FROM Outlets WHERE CustomerId = @p0", next)));
    }

    [Fact]
    public async Task TsmUniverseTargetHandsOutTheTemplateAndImportsTheUniverseTypedIn()
    {
        string tag = Tag("316T"), tsm = Id15();
        // The TSM must be an active type 2 user with a `TSMHIERARCHY` row for the template to
        // carry a line for him.
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0)", tsm, tag + " TSM");
        try
        {
            using var browser = await Screen("30.000", "4922.000", "TSMUniverseTarget.aspx");
            // Generate clears the earlier Excel files of the ErrorLog folder, and only those.
            string log = Path.Combine(Browser.SiteFolder(), "ErrorLog", tag + ".txt"), sheet = Path.ChangeExtension(log, ".xls");
            // A .txt file and an .xls file of the same name are planted, so the check after
            // Generate can tell "removes .xls files" apart from "empties the folder".
            File.WriteAllText(log, tag);
            File.WriteAllText(sheet, tag);
            await browser.Post("btnGenerate");
            Assert.True(File.Exists(log) && !File.Exists(sheet));
            File.Delete(log);
            // The template is fetched from the link the page renders after Generate, not from a
            // fixed path.
            var template = await browser.Download(Regex.Match(browser.Html, "href=\"(WODTarget/TSMUniverse\\.xls)\"").Groups[1].Value);
            var cells = Part100aTests.Cells(template, "sheet1.xml");
            Assert.Equal("Universe", cells["C1"]);
            // The template row is found by the TSM's name in column A, and its row number, the
            // part of the cell key after the letter, addresses the id in B and the universe in C.
            var row = cells.First(c => c.Value == tag + " TSM" && c.Key.StartsWith("A")).Key.Substring(1);
            Assert.Equal(tsm, cells["B" + row]);
            var filled = Part100aTests.Fill(template, "sheet1.xml", ("C" + row, "250"));
            // The filled workbook is uploaded under a name of its own; the import should write the
            // typed 250 into the TSM's `Universe` column.
            await browser.PostFiles("btnImportExcel", ("FileUpload1", "TSMUniverse_" + tag + ".xls", filled));
            Assert.Equal(250, Convert.ToInt32(Sql("SELECT Universe FROM TSMHIERARCHY WHERE TSMId = @p0", tsm)));
        }
        finally { Sql("DELETE FROM TSMHIERARCHY WHERE TSMId = @p0", tsm); }
    }

    // A file that is no Excel workbook, picked by mistake, is not kept in the template's folder.
    [Fact]
    public async Task TsmUniverseTargetKeepsNoFileThatIsNoWorkbook()
    {
        string name = Tag("316N") + ".txt";
        using var browser = await Screen("30.000", "4922.000", "TSMUniverseTarget.aspx");
        // The bytes are plain UTF-8 text with commas, not a workbook, sent under a .txt name.
        await browser.PostFiles("btnImportExcel", ("FileUpload1", name, System.Text.Encoding.UTF8.GetBytes("TSM,,Universe")));
        Assert.False(File.Exists(Path.Combine(Browser.SiteFolder(), "WODTarget", name)));
    }

    [Fact]
    public async Task TsmSummaryShowsTheTsmsOutletsSurveyedAgainstHisUniverseAndExportsThem()
    {
        string tag = Tag("316S"), tsm = Id15(), item = Id15(), size = Id15(), outlet = Id15(), dist = Id15();
        // Sales are written for today and for a year back; the year-back sale lands in the
        // surveyed month of the chosen year.
        var today = DateTime.Today;
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2);" +
            " INSERT INTO TSMHIERARCHY (TSMId, Universe) VALUES (@p0, 4); INSERT INTO ItemMaster (Id, Name, TSMRelevance) VALUES (@p3, @p5, 1);" +
            " INSERT INTO PItem (ItemId, Item, ItemSizeId, ItemSize, TSMRelevance) VALUES (@p3, @p5, @p4, @p6, 1); INSERT INTO PCustomer (CustomerId, Party) VALUES (@p7, @p8);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p9, @p1, @p10, @p3, 1), (@p9, @p1, @p11, @p3, 1)",
            tsm, tag + " TSM", Admin, item, size, tag + " Item", tag + "ML", outlet, tag + " Outlet", dist, today, today.AddYears(-1));
        // The survey is of the month a year ago: the report is asked for that month of the year chosen.
        var survey = Sql("INSERT INTO TSMSurvey (TSMID, OutletId, VisitDate) VALUES (@p0, @p1, @p2); SELECT MAX(ID) FROM TSMSurvey WHERE TSMID = @p0", tsm, outlet, today.AddYears(-1));
        // One answer with `AnswerValue` 1 for the relevant item marks this outlet as surveyed for
        // it.
        Sql("INSERT INTO TSMSurveyAnswers (TSMSurveyId, QuestionId, ItemId, AnswerValue) VALUES (@p0, 1, @p1, 1)", survey, item);
        try
        {
            using var browser = await Screen("35.000", "4923.000", "TSMSummary.aspx");
            Assert.Contains($"<option value=\"{tsm}\">{tag} TSM</option>", browser.Html);
            var month = today.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
            var year = (today.Year - 1).ToString();
            // Today's month name with last year's number selects exactly the month of the survey
            // dated a year back.
            var page = await browser.Post("btnGenerate", ("ddlTSM", tsm), ("ddlItemSize", size), ("ddlMonth", month), ("ddlYear", year));
            // Universe 4 from `TSMHIERARCHY`, one outlet surveyed, and 1 / 4 × 100 = 25, which may
            // be printed with or without ".00".
            Assert.Matches(tag + " TSM</td><td[^>]*>4</td><td[^>]*>1</td><td[^>]*>25(\\.00)?</td><td[^>]*>1</td>", page);
            Assert.Contains(tag + " TSM", Browser.FileText(await browser.PostForPopupFile("btnExportToExcel", ("ddlTSM", tsm), ("ddlItemSize", size), ("ddlMonth", month), ("ddlYear", year))));
        }
        finally
        {
            // Item rows are not deleted but set back to `TSMRelevance` 0, so later runs do not
            // list them as relevant items.
            Sql("DELETE FROM OrganizationTree WHERE UserId = @p0; DELETE FROM TSMHIERARCHY WHERE TSMId = @p0; UPDATE ItemMaster SET TSMRelevance = 0 WHERE Id = @p1; UPDATE PItem SET TSMRelevance = 0 WHERE ItemId = @p1; DELETE FROM Sales WHERE DistributorId = @p2",
                tsm, item, dist);
        }
    }

    [Fact]
    public async Task LiveSalesSalesmanwiseReportSumsTheSalesOfEachSalesmansOutletsAndExportsThem()
    {
        string tag = Tag("316L"), salesman = Id15(), dist = Id15(), customer = Id15(), item = Id15();
        // The sales day is the 2nd of the current month, so the range from the 1st to the 3rd
        // stays inside one month whatever today is.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 2);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p2, @p5, @p6);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p3, @p5, @p0);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest) VALUES (@p2, 'V1', @p4, @p3, @p7, 3, 1, 10), (@p2, 'V2', @p4, @p3, @p7, 2, 0, 10), (@p2, 'V3', @p8, @p3, @p7, 50, 0, 10)",
            salesman, tag + " Salesman", dist, customer, day, Id15(), Admin, item, day.AddMonths(-2));
        try
        {
            using var browser = await Screen("35.000", "4924.000", "LiveSalesSalesmanwiseReport.aspx");
            // The button name `btnGenrate` is spelled as the page posts it.
            var page = await browser.Post("btnGenrate", ("txtFromDate", Month(day.AddDays(-1))), ("txtToDate", Month(day.AddDays(1))));
            // Two vouchers, one outlet, 3 + 2 = 5 sold and 1 free are the first four figures of
            // the salesman's row.
            Assert.Matches(tag + " Salesman</td><td>2</td><td>1</td><td>5(\\.0+)?</td><td>1(\\.0+)?</td><td>50(\\.0+)?</td>", page);
            Assert.Contains(tag + " Salesman", Browser.FileText(await browser.PostForPopupFile("Export")));
            // The run is kept as a recent report, which replays it with the same user and dates.
            var recent = Sql("SELECT MAX(Id) FROM RecentReport WHERE UserId = @p0 AND ProcedureName LIKE 'prLiveSalesSalesmanwiseReport%'", Admin);
            // Opening the page with `DisplayRecent` set to the procedure name, an underscore and
            // the saved row id must rebuild the same salesman row without posting the dates again.
            Assert.Matches(tag + " Salesman</td><td>2</td>", await browser.Open("LiveSalesSalesmanwiseReport.aspx?DisplayRecent=prLiveSalesSalesmanwiseReport_" + recent));
        }
        finally { Sql("DELETE FROM DistributorDivisionSalesman WHERE DistributorId = @p0; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p1", dist, customer); }
    }

    [Fact]
    public async Task MjpExceptionReportListsThePlannedOutletsNotVisitedAndTheVisitsNotPlanned()
    {
        string tag = Tag("316M"), exec = Id15(), planned = Id15(), missed = Id15(), unplanned = Id15();
        // Day 3 of the current month keeps the plan month and the dates a day either side within
        // one month.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 3);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1); INSERT INTO PUSER (UserId, Name, IsActive, Type) VALUES (@p0, @p1, 1, 2);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@p3, @p6), (@p4, @p7), (@p5, @p8)",
            exec, tag + " Exec", Admin, planned, missed, unplanned, tag + " Planned", tag + " Missed", tag + " Unplanned");
        // The plan's month-year is stored as the 1st of that month, two days before the visit day.
        var plan = Sql("INSERT INTO MJPMaster (ExecutiveID, MonthYear, IsActive) VALUES (@p0, @p1, 1); SELECT MAX(ID) FROM MJPMaster WHERE ExecutiveID = @p0", exec, day.AddDays(-2));
        // The planned and missed outlets are planned for the day, but orders exist only for the
        // planned and unplanned outlets; `EntityId` takes the ids as integers, parsed from the
        // padded strings.
        Sql("INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID) VALUES (@p0, @p1, '2', @p2), (@p0, @p1, '2', @p3);" +
            " INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, UserId) VALUES (@p4, @p5, @p1, @p7), (@p6, @p8, @p1, @p7)",
            plan, day, planned, missed, Random.Shared.Next(1000000, int.MaxValue), int.Parse(planned), Random.Shared.Next(1000000, int.MaxValue), exec, int.Parse(unplanned));
        try
        {
            using var browser = await Screen("35.000", "4925.000", "MJPException.aspx");
            Assert.Contains($"<option value=\"{exec}\">{tag} Exec</option>", browser.Html);
            // The listing mode is chosen before Go, and Go is posted with the executive and the
            // month number.
            await browser.Post("btnMJPExceptionListing");
            var page = await browser.Post("btnGo", ("lstUser", exec), ("lstMonthYear", day.Month.ToString()));
            Assert.Contains($"<td>{tag} Exec</td><td>{tag} Missed</td><td>Planned, not visited</td>", page);
            Assert.Contains($"<td>{tag} Exec</td><td>{tag} Unplanned</td><td>Visited, not planned</td>", page);
            // The outlet that was both planned and visited must not appear, checked with its name
            // followed by a closing tag so it does not match "Planned, not visited".
            Assert.DoesNotContain(tag + " Planned<", page);
            // Switching to summary mode makes Go validate the date range instead of the month.
            await browser.Post("btnMJPExceptionSummary");
            // A date left out, or From after To: the message, and no summary of other dates.
            page = await browser.Post("btnGo", ("lstUser", exec), ("txtFromDate", ""), ("txtToDate", ""));
            Assert.Contains("Please select date", page);
            Assert.DoesNotContain("<td>Compliance %</td>", page);
            page = await browser.Post("btnGo", ("lstUser", exec), ("txtFromDate", Month(day.AddDays(1))), ("txtToDate", Month(day.AddDays(-1))));
            Assert.Contains("To date should be greater than the From date", page);
            Assert.DoesNotContain("<td>Compliance %</td>", page);
            page = await browser.Post("btnGo", ("lstUser", exec), ("txtFromDate", Month(day.AddDays(-1))), ("txtToDate", Month(day.AddDays(1))));
            // Two planned, one visited, one missed, one unplanned, and 50.00 = 1 of the 2 planned
            // outlets visited.
            Assert.Contains($"<td>{tag} Exec</td><td>2</td><td>1</td><td>1</td><td>1</td><td>50.00</td>", page);
        }
        finally { Sql("DELETE FROM OrganizationTree WHERE UserId = @p0; UPDATE PUSER SET IsActive = 0 WHERE UserId = @p0", exec); }
    }

    [Fact]
    public async Task ReportCriteriaTablesSaysWhichTablesTheSessionDoesNotHold()
    {
        using var browser = await Screen("35.000", "4926.000", "ReportTemp.aspx");
        // A fresh admin session holds neither table, so the page reports both by name.
        Assert.Contains("No Data In Session For table", browser.Html);
        Assert.Contains("No Data In Session For UserMst", browser.Html);
    }

    [Fact]
    public async Task CalendarPopupWritesThePickedDateIntoItsOpenersField()
    {
        using var browser = await Screen("60.000", "4927.000", "CalPop.aspx?cname=txtDate");
        // Moving back by today's day number and forward seven always gives the 7th of the current
        // month; for example, on the 15th it moves back 8 days.
        var day = DateTime.Today.AddDays(-DateTime.Today.Day + 7);
        // The ASP.NET `Calendar` control's postback argument is the day count from the base date
        // in the code, so the post selects `day` as a click would.
        var page = await browser.Post("pick", ("__EVENTTARGET", "Calendar1"), ("__EVENTARGUMENT", (day - new DateTime(2000, 1, 1)).Days.ToString()));
        // The reply script writes the picked date, in the same day-month-year form, into the
        // opener's field named by `cname`, and closes the popup.
        Assert.Contains("elements(\"txtDate\").value='" + Month(day) + "'", page);
        Assert.Contains("window.close()", page);
    }
}
