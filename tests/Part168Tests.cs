/*
 * Tests five admin screens: a mail and text queue, a label page, a distributor file viewer, a
 * price list link search and an order exception report. Each test writes its own rows, or its own
 * files under the site folder, keyed by random 15-character ids. It then opens its screen through
 * OnTile and checks the returned HTML, the written queue files or the exported file.
 * ExceptionReport seeds one salesman's three orders and opens the report, and the last two tests
 * share it. The Mailer queues, IFITool\Log and Inspected folders are shared with any other run
 * that writes there.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Part 168: Add Email XML (Administration 3760: the data-status mails and data-not-received texts of the distributors of
// branches 7775/7776 whose latest file is not today's, queued into the mailer folder's PendingMail.xml and PendingSMS.xml),
// Default Trail (Administration 3761), Display Distributor File (Imports 3762: a distributor's latest inspection log from
// the inspection tool's Log\InspectionLog.txt), Price List Linking Master (Linking 3763) and the Selraren Exception Report
// (Reports 3764). The tests write their own rows and files (the site's IFITool\Log folder; the Mailer folder's queues are shipped).
public class Part168Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// The random value has 7 to 10 digits and is zero-padded to 15 characters, so 1234567 becomes
    /// "000000001234567". Substring(9) keeps the last six characters and Substring(6) the last
    /// nine.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Group is the menu group button, tile the screen's button in it, and url the page the tile
    /// leads to.
    /// </summary>
    static Task<Browser> OnTile(string group, string tile, string url) => Browser.AdminOnScreen(group, tile, url);

    [Fact]
    public async Task DefaultTrailShowsItsLabel()
    {
        using var browser = await OnTile("60.000", "3761.000", "DefaultTrail.aspx");
        // The label text is matched literally, with the closing span tag so that only the label's
        // whole text passes.
        Assert.Contains(">adgasdkgasdgaskjgdjk</span>", browser.Html);
    }

    [Fact]
    public async Task AddEmailXmlQueuesTheMailAndTextOfADistributorWithoutTodaysFile()
    {
        string dist = NewId(), owner = NewId(), salesman = NewId(), tag = "168 " + dist.Substring(9);
        // The owner carries the e-mail address the mail goes to. The salesman carries the phone
        // number, "9" plus the last nine digits of dist, so it is ten characters long.
        Run("INSERT INTO UserMaster (Id, Name, EmailId) VALUES (@p0, @p1, @p2); INSERT INTO UserMaster (Id, Name, Telephone) VALUES (@p3, @p1, @p4)",
            owner, tag, tag.Replace(" ", "") + "@dist.example", salesman, "9" + dist.Substring(6));
        // The distributor is put in branch 7776, one of the two branches the screen covers.
        Run("INSERT INTO PDistributor (DistributorId, Distributor, UserId, BranchId) VALUES (@p0, @p1, @p2, '000000000007776')", dist, tag + " Dist", owner);
        // The salesman is linked to the distributor here, and his telephone is the number expected
        // in the SMS queue.
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p0, @p1)", dist, salesman);
        // The latest import is two days old, so the distributor has no file for today. The file
        // name and the data range reappear in the mail body.
        Run("INSERT INTO FileWiseHashCode (DistributorId, LastImportDate, FileName, MinDate, MaxDate) VALUES (@p0, @p1, @p2, '2025-03-01', '2025-03-31')",
            dist, DateTime.Today.AddDays(-2).AddHours(10), "IN" + dist.Substring(9) + ".txt");
        // The queue files are not reset by the test, so the checks below search the whole file for
        // this run's entry rather than comparing all of it.
        var mailer = Path.Combine(Browser.SiteFolder(), "Mailer");  // its PendingMail.xml and PendingSMS.xml as shipped

        using var browser = await OnTile("60.000", "3760.000", "AddEmailXml.aspx");
        Assert.Contains("Rows are inserted successfully...", await browser.Post("btnExecute"));
        // Newlines are removed so that ".*" can span from MailTo to MailBody. The upload time is
        // left open, and "-*" allows trailing dashes after each date.
        Assert.Matches($"<MailTo>{tag.Replace(" ", "")}@dist.example</MailTo>.*<MailBody>We Have recieved file IN{dist.Substring(9)}.txt uploaded on [^<]* having data between 01-Mar-2025-* To 31-Mar-2025-*</MailBody>",
            File.ReadAllText(Path.Combine(mailer, "PendingMail.xml")).Replace("\n", ""));
        Assert.Contains("Rows are inserted successfully...", await browser.Post("btnExecuteSMSXml"));
        // The queued number ends with a comma inside the MOBILE element.
        Assert.Contains($"<MOBILE>9{dist.Substring(6)},</MOBILE>", File.ReadAllText(Path.Combine(mailer, "PendingSMS.xml")));
        Assert.Contains($"<MSG>Data Not Received for {tag} Dist, last received on ", File.ReadAllText(Path.Combine(mailer, "PendingSMS.xml")));
    }

    [Fact]
    public async Task DisplayDistributorFileShowsTheDistributorsLatestInspection()
    {
        // "E" plus the last seven digits of a new id, so the ERP code is eight characters long.
        string erp = "E" + NewId().Substring(8);
        var log = Path.Combine(Browser.SiteFolder(), "IFITool", "Log");
        Directory.CreateDirectory(log);
        // The log holds two runs for this code and one for another code between them. Only the
        // later run's lines may be shown, which the checks at the end confirm.
        File.WriteAllLines(Path.Combine(log, "InspectionLog.txt"), new[]
        {
            $"MainForm_Load  ### {erp} Inspection Started", $"{erp}: old run", $"MainForm_Load  ### {erp}Inspection Ended",
            "MainForm_Load  ### OTHER Inspection Started", "OTHER: not this one", "MainForm_Load  ### OTHERInspection Ended",
            $"MainForm_Load  ### {erp} Inspection Started", $"{erp}: IN file present", $"{erp}: sale file not present", $"{erp}: 12 rows read", $"MainForm_Load  ### {erp}Inspection Ended",
        });
        // The tile opens the page with an empty ErpCode, and the next line opens it again for this
        // run's code.
        using var browser = await OnTile("30.000", "3762.000", "DisplayDistributorFileNew.aspx?FileName=&FileFolder=Distributor&ErpCode=");
        var page = await browser.Open("DisplayDistributorFileNew.aspx?FileName=&FileFolder=Distributor&ErpCode=" + erp);
        // Carriage returns and newlines are removed so that ".*" can run across table rows.
        Assert.Matches($"<td>{erp}: IN file present</td>.*<td>{erp}: 12 rows read</td>", page.Replace("\r", "").Replace("\n", ""));
        Assert.DoesNotContain("old run", page);
        Assert.DoesNotContain("not this one", page);
        // The latest run's "sale file not present" line must be left out as well as the older
        // runs.
        Assert.DoesNotContain("not present", page);
    }

    // The Receive view of a file the inspection tool left in the inspected folder (InspectedFilePath, site/Inspected): a CSV
    // distributor's sales file, read through FileToDatatable's Jet text driver query (stubs/OleDbExcel's text driver).
    [Fact]
    public async Task DisplayDistributorFileShowsAReceivedFilesRows()
    {
        // The file name is built as SND_ plus the ERP code plus _SALE.csv, and the distributor's
        // file type setting is written alongside.
        string dist = NewId(), erp = "E" + dist.Substring(8), file = "SND_" + erp + "_SALE.csv";
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@p0, @p1, @p2); INSERT INTO DistributorFileTypeSettings (DistributorId, FileType) VALUES (@p0, 3)",
            dist, "168 Dist " + erp, erp);
        var inspected = Path.Combine(Browser.SiteFolder(), "Inspected");
        Directory.CreateDirectory(inspected);
        // There are three lines: a full row, a row with an empty date field, and a row of empty
        // fields. Dates written day/month/year are expected back as year-month-day, and the empty
        // field as &nbsp;.
        File.WriteAllLines(Path.Combine(inspected, file), new[] { "V1001,05/03/2024,VEN1,PRD1,12,1,CH1,31/12/2025,6,150.5", "V1002,06/03/2024,VEN1,PRD2,3,0,CH2,,12,99", ",,,,,,,,," });
        using var browser = await OnTile("30.000", "3762.000", "DisplayDistributorFileNew.aspx?FileName=&FileFolder=Distributor&ErpCode=");
        // FileFolder=Receive makes the page read the named file from the inspected folder, as the
        // comment above says.
        var page = (await browser.Open($"DisplayDistributorFileNew.aspx?FileName={file}&FileFolder=Receive&ErpCode={erp}")).Replace("\r", "").Replace("\n", "");
        Assert.Contains(file + "</span>", page);
        Assert.Matches(@"<td>V1001</td>\s*<td>2024-03-05</td>\s*<td>VEN1</td>\s*<td>PRD1</td>\s*<td>12</td>\s*<td>1</td>\s*<td>CH1</td>\s*<td>2025-12-31</td>\s*<td>6</td>\s*<td>150.5</td>", page);
        Assert.Matches(@"<td>V1002</td>\s*<td>2024-03-06</td>\s*<td>VEN1</td>\s*<td>PRD2</td>\s*<td>3</td>\s*<td>0</td>\s*<td>CH2</td>\s*<td>&nbsp;</td>", page);
        // Exactly two voucher cells appear, so the all-empty line adds no row.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(page, "<td>V100").Count);
    }

    [Fact]
    public async Task PriceListLinkingMasterFindsTheLinksAndExportsThem()
    {
        int list = Random.Shared.Next(1000000, int.MaxValue);
        string branch = NewId(), tag = "PL168 " + list;
        Run("INSERT INTO PriceListMaster (ID, PriceListDescription) VALUES (@p0, @p1)", list, tag);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRANCH', @p1)", branch, tag + " Branch");
        // The link runs for the first half of its year, so the first search date falls inside its
        // range and the second falls after it.
        Run("INSERT INTO AreaPriceList (GroupId, SubGroupId, PriceListID, FromDate, ToDate) VALUES ('BRANCH', @p0, @p1, '2024-01-01', '2024-06-30')", branch, list);
        using var browser = await OnTile("20.000", "3763.000", "PriceListLinkingMaster.aspx");
        var page = await browser.Post("btSearch", ("txtDescription", tag), ("txtFromDt", "15-Mar-2024"));
        Assert.Matches($"<td>{tag}</td><td>Branch</td><td>{tag} Branch</td>", page);
        // A date past the link's ToDate must drop the link from the results.
        Assert.DoesNotContain($"<td>{tag}</td>", await browser.Post("btSearch", ("txtDescription", tag), ("txtFromDt", "15-Jul-2024")));
        // The search is repeated with no date before Export is posted, and the exported file is
        // checked after that search.
        await browser.Post("btSearch", ("txtDescription", tag), ("txtFromDt", ""));
        var file = Browser.FileText(await browser.PostForFile("Export"));
        Assert.Contains("Price List Linking Master", file);
        Assert.Contains(tag + " Branch", file);
    }

    /// <summary>
    /// Restores the area levels, seeds a salesman under the admin, a customer and three orders, and
    /// opens the report. The browser is returned open, so each caller disposes it.
    /// </summary>
    static async Task<(Browser, string)> ExceptionReport()
    {
        AreaLevels.Restore();  // the page's city list is the level at CitySequence (4)
        string salesman = NewId(), customer = NewId(), tag = "168 " + salesman.Substring(9);
        // The top of the range leaves room for order + 1 and order + 2 without passing
        // int.MaxValue.
        int order = Random.Shared.Next(100000000, int.MaxValue - 10);
        var today = DateTime.Today;
        Run("INSERT INTO UserMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, '000000000000001')", salesman, tag + " Salesman");
        Run("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, @p1)", customer, tag + " Party");
        // Invoiced a day later, five days later, and not yet (two days ago).
        foreach (var (id, date, invoice) in new[] { (order, today.AddDays(-6), (DateTime?)today.AddDays(-5)), (order + 1, today.AddDays(-6), today.AddDays(-1)), (order + 2, today.AddDays(-2), null) })
            Run("INSERT INTO SelrarenOrderMaster (Id, EntityId, CurrentDateTime, InvoiceDate, InvoiceNumber, UserId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                id, int.Parse(customer), date, (object)invoice ?? DBNull.Value, invoice == null ? "" : "INV" + id, salesman);
        // No using here, because the browser is handed back to the caller.
        var browser = await OnTile("35.000", "3764.000", "SelrarenFieldAnalysis.aspx");
        // The salesman is listed because the OrganizationTree row puts him under the admin.
        Assert.Contains($"value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        Assert.Contains(">Order Booked</option>", browser.Html);
        return (browser, salesman);
    }

    [Fact]
    public async Task ExceptionReportListsTheOrdersWaitingLongerThanTheDeviation()
    {
        var (browser, salesman) = await ExceptionReport();
        using var _ = browser;
        string from = DateTime.Today.AddDays(-10).ToString("dd-MMM-yyyy");
        var page = await browser.Post("Button1", ("ddlExecutive", salesman), ("txtFrmDate", from), ("ddlOperator", ">"), ("txtDeviation", "1"));
        // With "> 1" from ten days back, the order invoiced one day after booking is left out. The
        // order booked six days ago and invoiced yesterday shows 5.
        Assert.Matches(@"<td>Order Booked</td><td>\d+</td><td>INV\d+</td><td>" + DateTime.Today.AddDays(-1).ToString("dd MMM yyyy") + "</td><td>5</td>", page);
        // The order booked two days ago and never invoiced shows 2, with empty invoice number and
        // date cells.
        Assert.Matches(@"<td>Order Booked</td><td>\d+</td><td>&nbsp;</td><td>&nbsp;</td><td>2</td>", page);
        // No row may show a deviation of 1.
        Assert.DoesNotContain("<td>1</td>", page);
    }

    [Fact]
    public async Task ExceptionReportWithNothingPastTheDeviationSaysSo()
    {
        var (browser, salesman) = await ExceptionReport();
        using var _ = browser;
        var page = await browser.Post("Button1", ("ddlExecutive", salesman), ("txtFrmDate", DateTime.Today.AddDays(-10).ToString("dd-MMM-yyyy")), ("ddlOperator", ">"), ("txtDeviation", "30"));
        // A deviation of 30 exceeds all three orders' 1, 5 and 2, so the page reports that no data
        // was found.
        Assert.Contains("No Data Found", page);
    }
}
