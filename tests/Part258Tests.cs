/*
 * Drives five pages end to end through the Browser helper. Each test seeds its own rows with Run,
 * opens the page as the admin with AdminOnScreen, and posts the page's buttons with form fields.
 * It then checks the returned HTML, a downloaded file or the rows left in the database. Random
 * ids, and tags cut from them, go into every name, so the asserts only match this run's rows in a
 * shared database. Both scheme template tests rely on the template rows that SchemeTemplate
 * inserts on its first call; later calls find those rows and skip.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 258, first pages: Customer Sub Segment (Masters 4290: found by name or alias, exported), Edit Dispatch (the popup
// that 099's Order Dispatched opens from a row: the dispatch's date, remarks and dispatched cases saved, an item added), Order Booking
// (Transactions 4291: the user's parties, and items each with an item list), Download Scheme Template (Transactions
// 4292: the schemes of a period chosen and written into a CSV file in the scheme master template's columns), Purchase
// And Sales Index Report (Reports 4293: a dealer's purchases and sales of a month, its 12 months' averages and index).
public class Part258Tests
{
    /// <summary>
    /// The admin user's id. Rows tied to it, such as a salesman's parties, are what the admin's
    /// browser gets to see.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Pads a random number from 1000000 up to int.MaxValue with zeros to 15 characters, so 4821337
    /// becomes 000000004821337. TrimStart('0') turns it back into the short tag used in names.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task CustomerSubSegmentFindsTheSubSegmentAndExportsIt()
    {
        string id = NewId(), alias = "258S" + Random.Shared.Next(100000, 1000000);
        // Both rows carry the same alias, but only the first is in CUSTOMERSUBSEGMENT, so the
        // alias search must also filter by group.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'CUSTOMERSUBSEGMENT', @p1, @p2), (@p3, 'CUSTOMERSEGMENT', 'Not a sub segment', @p2)", id, "Sub " + alias, alias, NewId());
        using var browser = await Browser.AdminOnScreen("10.000", "4290.000", "CustomerSubSegment.aspx");
        // The name box is left empty, so the alias alone has to find the row.
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", alias));
        // The sub segment's name is rendered as the text of a link.
        Assert.Contains(">Sub " + alias + "</a>", page);
        Assert.DoesNotContain("Not a sub segment", page);
        // Export answers with a script that opens the generated file. The regex takes the path out
        // of window.open('…'), and the downloaded file must hold the name.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_CustomerSubSegmentMaster_[^']*)'").Groups[1].Value;
        Assert.Contains("Sub " + alias, Browser.FileText(await browser.Download(file)));
        // Text returns the file in the response body itself, which is read as UTF-8.
        Assert.Contains("Sub " + alias, Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }

    [Fact]
    public async Task EditDispatchSavesTheDispatchedCasesAndTheAddedItem()
    {
        // The dispatch id without its leading zeros tags every name and remark, so the search
        // below finds only this test's dispatch.
        string distillery = NewId(), distributor = NewId(), dispatch = NewId(), placed = NewId(), item = NewId(), added = NewId(), tag = dispatch.TrimStart('0');
        string distilleryUser = NewId(), distributorUser = NewId();
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@p0, @p1, 1), (@p2, @p3, 1)", distilleryUser, "Distillery258 " + tag, distributorUser, "Distributor258 " + tag);
        Run("INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p0, @p1)", distillery, distilleryUser);
        Run("INSERT INTO DistributorMaster (Id, UserId) VALUES (@p0, @p1)", distributor, distributorUser);
        Run("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1)", item, "Item258 " + tag);
        Run("INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p0, @p1, '750ML')", added, "Added258 " + tag);
        // The order placed 10 of the item and the dispatch sent 4 of it, so the edit page shows 10
        // beside a box holding 4.
        Run("INSERT INTO OrderPlacedMaster (Id, DistilleryId) VALUES (@p0, @p1)", placed, distillery);
        Run("INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 10)", placed, item);
        Run("INSERT INTO DispatchMaster (Id, OrderPlacedId, DistilleryId, DistributorId, Date, Remarks) VALUES (@p0, @p1, @p2, @p3, '2034-05-06', @p4)", dispatch, placed, distillery, distributor, "Rem258" + tag);
        Run("INSERT INTO DispatchDetails (OrderId, ItemId, Qty) VALUES (@p0, @p1, 4)", dispatch, item);

        // The edit popup is reached from this list page: first search by remark, then click the
        // dispatch's row.
        using var browser = await Browser.AdminOnScreen("45.000", "1993.000", "OrderDispatched.aspx");
        var page = await browser.Post("btnSearch", ("txtRemarks", "Rem258" + tag));
        // The row's link is an __doPostBack call whose quoted target, HTML-encoded as &#39;, comes
        // before the dispatch id shown as the link text. Posting that target as __EVENTTARGET
        // replays the click.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + dispatch).Groups[1].Value;
        Assert.Contains("EditDispatch.aspx?ORDERID=" + dispatch, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));

        page = await browser.Open("EditDispatch.aspx?ORDERID=" + dispatch);
        Assert.Contains($"value=\"Rem258{tag}\"", page);
        // The stored date 2034-05-06 comes back in the "dd MMM yyyy" form.
        Assert.Contains("value=\"06 May 2034\"", page);
        // The row shows the item, the placed quantity 10 and a txtPlacedCase box holding 4. The
        // optional .00 allows decimal columns.
        Assert.Matches($"<td>Item258 {tag}</td><td>10(\\.00)?</td><td><input [^>]*value=\"4(\\.00)?\" name=\"[^\"]*txtPlacedCase\"", page);
        // Adding 3 cases of the PItem row lists it as Item and ItemSize joined by a dash, here
        // "Added258 tag-750ML".
        page = await browser.Post("btnAdd", ("ddlItem", added), ("txtCases", "3"));
        Assert.Contains($"<td>Added258 {tag}-750ML</td>", page);
        // The test takes the first txtPlacedCase box as the row of the item already dispatched.
        var boxes = Regex.Matches(page, "name=\"([^\"]*txtPlacedCase)\"");
        await browser.Post("btnSave", (boxes[0].Groups[1].Value, "7"), ("txtDate", "08 May 2034"), ("txtRemark", "Rem258" + tag + " edited"));
        // The master row is found only if the edited remark was saved too; then its date must be
        // the new 8 May 2034.
        Assert.Equal(new DateTime(2034, 5, 8), Convert.ToDateTime(Run("SELECT Date FROM DispatchMaster WHERE Id = @p0 AND Remarks = @p1", dispatch, "Rem258" + tag + " edited")));
        // Joining DispatchDetails with itself gives one row holding both lines' quantities, cast
        // to int to drop decimals: 7 for the edited item and 3 for the added one make "7|3".
        Assert.Equal("7|3", Run("SELECT CAST(CAST(a.Qty AS int) AS varchar) + '|' + CAST(CAST(b.Qty AS int) AS varchar) FROM DispatchDetails a, DispatchDetails b WHERE a.OrderId = @p0 AND a.ItemId = @p1 AND b.OrderId = @p0 AND b.ItemId = @p2", dispatch, item, added));
        // Exactly two lines remain, so saving neither duplicated nor lost a line.
        Assert.Equal(2, Convert.ToInt32(Run("SELECT COUNT(*) FROM DispatchDetails WHERE OrderId = @p0", dispatch)));
    }

    [Fact]
    public async Task OrderBookingListsTheUsersPartiesAndTheItems()
    {
        string customer = NewId(), item = NewId(), tag = customer.TrimStart('0');
        Run("INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p0, @p1, 'Area258', 'CL2', @p2)", customer, "Party258 " + tag, "LN" + tag);
        // Linking the customer to the admin through CustomerDivisionSalesman puts it in the
        // admin's party list.
        Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, NewId(), Admin);
        Run("INSERT INTO PItem (ItemId, Item) VALUES (@p0, @p1)", item, "Item258 " + tag);
        using var browser = await Browser.AdminOnScreen("45.000", "4291.000", "OrderBooking.aspx");
        // The option text joins Party, Area, LICENCETYPE and LICENCENO with underscores.
        Assert.Contains($"<option value=\"{customer}\">Party258 {tag}_Area258_CL2_LN{tag}</option>", browser.Html);
        var page = await browser.Post("btnInsert", ("ddlParty", customer));
        // The test expects one ddlitem list per row, up to ten rows. With 7 items in PItem it
        // expects 7 lists, and with 25 items it expects 10.
        Assert.Equal(Math.Min(10, Convert.ToInt32(Run("SELECT COUNT(*) FROM PItem"))), Regex.Matches(page, "<select name=\"[^\"]*ddlitem\"").Count);
        // Each item option uses the item's name as both its value and its text.
        Assert.Contains($"<option value=\"Item258 {tag}\">Item258 {tag}</option>", page);
    }

    // The scheme master import template (its columns, in order): made once, as Master Template Importing keeps it.
    static void SchemeTemplate()
    {
        // The SchemeMaster column Active marks the template as made. Once it exists nothing is
        // inserted, so repeated runs add no second Scheme Master template.
        if (Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateDetails WHERE BaseTable = 'SchemeMaster' AND ColumnName = 'Active'")) > 0) return;
        // SCOPE_IDENTITY returns the new master's id, which the three detail rows use as their
        // TemplateMasterId.
        var master = Run("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES ('Scheme Master', 'Master', 1, 0); SELECT SCOPE_IDENTITY()");
        // Sequences 1 to 3 set the CSV's column order: Scheme Name, From Date, Active.
        foreach (var (column, baseColumn, sequence) in new[] { ("Scheme Name", "Name", 1), ("From Date", "FromDate", 2), ("Active", "Active", 3) })
            Run("INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, Sequence, BaseTable, BaseTableColumn, Visible, IsPrimary) VALUES (@p0, @p1, @p2, 'SchemeMaster', @p3, 1, 0)", master, column, sequence, baseColumn);
    }

    [Fact]
    public async Task DownloadSchemeTemplateWritesTheChosenSchemesIntoTheTemplatesColumns()
    {
        SchemeTemplate();
        // SchemeMaster's Id is given a plain int here, not a padded string.
        int id = Random.Shared.Next(100000000, int.MaxValue);
        // A random day among the 3000 from 1 Jan 2090 places the scheme in a period shared by few
        // other rows.
        var day = new DateTime(2090, 1, 1).AddDays(Random.Shared.Next(3000));
        Run("INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, Active) VALUES (@p0, @p1, @p2, @p3, 1)", id, "Scheme258 " + id, day, day.AddDays(9));
        using var browser = await Browser.AdminOnScreen("45.000", "4292.000", "DownloadSchemeTemplate.aspx");
        // The searched days 2 to 3 lie inside the scheme's run from day to day + 9. For a run of
        // 1–10 Mar, the search is 3–4 Mar, and the scheme must still be listed.
        var page = await browser.Post("btnScheme", ("txtFromDate", day.AddDays(2).ToString("dd-MMM-yyyy")), ("txtToDate", day.AddDays(3).ToString("dd-MMM-yyyy")));
        // The checkbox's name, chkScheme$n, is found through the label that follows it and carries
        // the scheme's name.
        var box = Regex.Match(page, "name=\"(chkScheme\\$\\d+)\"[^>]*/><label[^>]*>Scheme258 " + id + "<").Groups[1].Value;
        // Downloading with no scheme ticked is refused with a message.
        Assert.Contains("Please select scheme.", await browser.Post("btnDownload"));
        page = await browser.Post("btnDownload", (box, id.ToString()));
        Assert.Contains("Scheme template created succesfully.", page);
        var file = Regex.Match(page, "window.open\\('([^']*_SchemeMasterTemplate_[^']*)'").Groups[1].Value;
        var csv = Browser.FileText(await browser.Download(file));
        // The header line comes from the template's column names, in sequence order.
        Assert.StartsWith("Scheme Name,From Date,Active", csv);
        // Each row holds Name, FromDate as dd/MMM/yyyy and Active, so this scheme's row reads
        // "Scheme258 id,date,1".
        Assert.Contains($"Scheme258 {id},{day:dd/MMM/yyyy},1", csv);
    }

    // A scheme name with a comma stays in its own column: the value is quoted, as the template import reads it.
    [Fact]
    public async Task DownloadSchemeTemplateQuotesANameWithAComma()
    {
        SchemeTemplate();
        int id = Random.Shared.Next(100000000, int.MaxValue);
        var day = new DateTime(2090, 1, 1).AddDays(Random.Shared.Next(3000));
        // The comma inside the name would split the value into two CSV columns unless it is
        // quoted.
        Run("INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, Active) VALUES (@p0, @p1, @p2, @p3, 1)", id, "Scheme258, " + id, day, day.AddDays(9));
        using var browser = await Browser.AdminOnScreen("45.000", "4292.000", "DownloadSchemeTemplate.aspx");
        var page = await browser.Post("btnScheme", ("txtFromDate", day.AddDays(2).ToString("dd-MMM-yyyy")), ("txtToDate", day.AddDays(3).ToString("dd-MMM-yyyy")));
        var box = Regex.Match(page, "name=\"(chkScheme\\$\\d+)\"[^>]*/><label[^>]*>Scheme258, " + id + "<").Groups[1].Value;
        page = await browser.Post("btnDownload", (box, id.ToString()));
        var file = Regex.Match(page, "window.open\\('([^']*_SchemeMasterTemplate_[^']*)'").Groups[1].Value;
        // The quoted name keeps the row at three columns: "Scheme258, id", the date, then 1.
        Assert.Contains($"\"Scheme258, {id}\",{day:dd/MMM/yyyy},1", Browser.FileText(await browser.Download(file)));
    }

    [Fact]
    public async Task PurchaseSalesReportShowsTheMonthsQuantitiesTheAveragesAndTheIndex()
    {
        string dealer = NewId(), area = NewId(), item = NewId(), tag = dealer.TrimStart('0');
        // The area is its own parent and is mapped to the admin, so the dealer in it falls within
        // the admin's areas.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0)", area);
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId) VALUES (@p0, @p1, @p2, @p3)", dealer, "Dealer258 " + tag, "E" + tag, area);
        Run("INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p1, 1)", dealer, NewId());
        // The 12 months are Apr 2029 to Mar 2030: purchases 30 + 90 (500 is older), sales 20 + 3; the averages 10 and
        // 1.916666 (SQL Server's six places), shown to two places, and the index 10 / 1.916666 = 5.22, in the High band.
        foreach (var (date, qty) in new[] { ("2030-03-10", 30), ("2030-01-05", 90), ("2029-03-31", 500) })
            Run("INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, @p1, @p2, @p3)", dealer, date, item, qty);
        // The sale of 2029-04-01 is the first day of the 12 months, and the 700 of April 2030 lies
        // after the report month, so only 20 + 3 count.
        foreach (var (date, qty) in new[] { ("2030-03-20", 20), ("2029-04-01", 3), ("2030-04-01", 700) })
            Run("INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, @p1, @p2, @p3)", dealer, date, item, qty);

        AreaLevels.Restore();  // the report's region is the level at PortalRegionSequence (2)
        using var browser = await Browser.AdminOnScreen("35.000", "4293.000", "JALTELIOPurchaseSalesReport.aspx");
        Assert.Contains($"<option value=\"{dealer}\">Dealer258 {tag}</option>", browser.Html);
        // Generating without a month is refused.
        Assert.Contains("Please select Month", await browser.Post("btnGenerate", ("ddlDealer", dealer)));
        var page = await browser.Post("btnGenerate", ("ddlDealer", dealer), ("ddlMonth", "March"), ("ddlYear", "2030"));
        // Cuts the page from the dealer's ERP code cell onward and turns every tag into a bar.
        // Runs of bars and whitespace then fold into one, so the cells read
        // |E…|Dealer…|Purchase|30|….
        var rows = Regex.Replace(Regex.Replace(page.Substring(page.IndexOf(">E" + tag + "<") + 1), "<[^>]*>", "|"), "(\\|\\s*)+", "|");
        // The Purchase row shows 30 for March, then averages 10 and 1.92 and the index 5.22, which
        // may be prefixed High_. The Sales row, showing 20 for March, comes right after it.
        Assert.Matches($"^\\|E{tag}\\|Dealer258 {tag}\\|Purchase\\|30(\\.0+)?\\|10(\\.0+)?\\|1\\.920*\\|(High_)?5\\.220*\\|E{tag}\\|Dealer258 {tag}\\|Sales\\|20(\\.0+)?\\|", "|" + rows);
        // The Excel export's file name starts with PurchaseAndSalesIndexReport.
        var file = Regex.Match(await browser.Post("btnExportExcel"), "window.open\\('(PurchaseAndSalesIndexReport[^']*)'").Groups[1].Value;
        Assert.Contains("Dealer258 " + tag, Browser.FileText(await browser.Download(file)));
    }
}
