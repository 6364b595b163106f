/*
 * Drives several admin screens end to end. Each test writes its own rows with random 15-character
 * ids and random tags, opens the screen as the admin user through Screen, and posts the page's
 * buttons. It then checks the returned HTML and the database rows or files afterwards. Distributor
 * creates a distributor mapped to the Admin id, and the report and invoice tests build on it. The
 * blank-file tests share the site's MovedBlankFiles folder and empty it first, so they depend on
 * no other file being there.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 179: Customer Group and Firm Master Customer List (Masters, 3900, 3901), Scheme Deactivate (Transactions, 3903),
// Sales Details Remarks Report and Invoice Details with its History (Reports, 3904, 3905), Approval Import Blank Files (Imports, 3908). The data is the tests' own, named by a tag.
public class Part179Tests
{
    /// <summary>
    /// Fifteen-character user id that distributors, customers and area mappings are written
    /// against; the tests only pass it on.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number from one million up to int.MaxValue, left-padded with zeros to 15
    /// characters, so 1234567 becomes eight zeros followed by 1234567; every id made this way is 15
    /// characters long.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Appends a seven-digit random number to the prefix, for example 179G followed by 4821937, so
    /// names and aliases written by one run can be searched for apart from other runs' rows.
    /// </summary>
    static string Tag(string p) => p + Random.Shared.Next(1000000, 9999999);

    /// <summary>
    /// Opens the page as the admin user from the given menu group and tile; the caller disposes the
    /// returned browser.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    /// <summary>
    /// Writes an active distributor under a fresh area id and maps it to the Admin user under a
    /// fresh division, then returns the new distributor id; tests that need a particular area
    /// update AreaId afterwards.
    /// </summary>
    static string Distributor(string name)
    {
        var id = NewId();
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", id, name, NewId());
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", id, NewId(), Admin);
        return id;
    }

    /// <summary>
    /// Searches with an empty name and only the tag's alias, so the hit comes from the row written
    /// here; the grid, the Export file and the row's link are all checked.
    /// </summary>
    [Fact]
    public async Task CustomerGroupFindsTheGroupAndOpensItForEditing()
    {
        string tag = Tag("179G"), id = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'CUSTOMERGROUP', @p1, @p2)", id, tag + " Bars", tag + "B");
        using var browser = await Screen("10.000", "3900.000", "CustomerGroup.aspx");
        var page = await browser.Post("btSearch", ("txtCustomerGroup", ""), ("txtAlias", tag + "B"));
        Assert.Contains(">" + tag + " Bars</a>", page);
        Assert.Contains(tag + " Bars", Browser.FileText(await browser.PostForPopupFile("Export")));
        // Takes the postback target out of the row link's __doPostBack call, whose quotes are
        // HTML-encoded as &#39;, so the capture stops at the next ampersand.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        // Posts that target as __EVENTTARGET, which is how the page's script reports a link click,
        // and expects the reply to send the user on to AddNew with the group and the id.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains("AddNew.aspx?Group=CUSTOMERGROUP&ID=" + id, page);
    }

    // The firm's old customer is taken off and the one ticked is put on, in both customer tables.
    [Fact]
    public async Task FirmMasterCustomerListPutsTheTickedCustomersInTheFirm()
    {
        // firm is the group firm; oldOne starts in it and newOne starts with no firm.
        string tag = Tag("179F"), firm = NewId(), oldOne = NewId(), newOne = NewId();
        Run("INSERT INTO GroupFirmMaster (Id, Name) VALUES (@p0, @p1)", firm, tag + " Firm");
        foreach (var (c, f) in new[] { (oldOne, firm), (newOne, "") })
        {
            // The unassigned customer gets an empty firm id and firm name, the same empty value
            // the last assertion expects for oldOne once it is taken off.
            Run("INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO, GroupFirmId, FirmName) VALUES (@p0, @p1, 'A', 'FL2', 'L1', @p2, @p3)", c, tag + " Shop " + c, f, f == "" ? "" : tag + " Firm");
            // CustomerMaster carries its own copy of the firm id, which the update is expected to
            // change alongside PCustomer.
            Run("INSERT INTO CustomerMaster (Id, GroupFirmId) VALUES (@p0, @p1)", c, f);
            Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", c, NewId(), Admin);
        }
        using var browser = await Screen("10.000", "3901.000", "GroupFirmMasterCustomerList.aspx");
        Assert.Contains(">" + tag + " Firm</option>", browser.Html);
        var page = await browser.Post("btnGetList", ("ddlFirmList", firm));
        // Finds the name of the cbCustList checkbox in the table row that holds newOne's shop
        // name; the tempered (?!</tr>) group keeps the match inside one row, and Singleline lets
        // it span lines.
        var box = Regex.Match(page, "name=\"([^\"]+cbCustList)\"[^>]*>(?:(?!</tr>).)*" + tag + " Shop " + newOne, RegexOptions.Singleline).Groups[1].Value;
        Assert.NotEqual("", box);
        // Only newOne's box is posted as on; oldOne's box is left out, which is how an unticked
        // checkbox arrives, so the update takes oldOne out of the firm.
        await browser.Post("btnUpdate", ("ddlFirmList", firm), (box, "on"));
        Assert.Equal(firm, Db.Positional("SELECT GroupFirmId FROM PCustomer WHERE CustomerId = @p0", new object[] { newOne }));
        Assert.Equal(tag + " Firm", Db.Positional("SELECT FirmName FROM PCustomer WHERE CustomerId = @p0", new object[] { newOne }));
        Assert.Equal(firm, Db.Positional("SELECT GroupFirmId FROM CustomerMaster WHERE Id = @p0", new object[] { newOne }));
        // oldOne's firm id is back to the empty string, not null.
        Assert.Equal("", Db.Positional("SELECT GroupFirmId FROM PCustomer WHERE CustomerId = @p0", new object[] { oldOne }));
    }

    // The area's schemes of the period are listed, ticked where inactive; Update sets the ticked ones inactive.
    [Fact]
    public async Task SchemeDeactivateSetsTheTickedSchemesInactive()
    {
        // on stays active and off is the one ticked; both belong to the area and fall inside the
        // searched month.
        string tag = Tag("179S"), area = NewId(), on = NewId(), off = NewId();
        // The area is its own parent, making it a root row.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0)", area, tag);
        // Both schemes start active, with periods inside the month searched below.
        Run("INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, SchemeArea, Active) VALUES (@p0, @p1, '2041-05-02', '2041-05-20', @p2, 1), (@p3, @p4, '2041-05-03', '2041-05-25', @p2, 1)",
            on, tag + " Keep", area, off, tag + " Stop");
        using var browser = await Screen("45.000", "3903.000", "SchemeDeactivate.aspx");
        var page = await browser.Post("btnGo", ("txtAreaName", tag), ("txtAreaID", area), ("txtFromDt", "01-May-2041"), ("txtToDt", "31-May-2041"));
        Assert.Contains(tag + " Keep", page);
        // The checkbox value is matched against long.Parse(off), the id without its zero padding,
        // so an id of eight zeros followed by 1234567 is looked for as 1234567; the name captures
        // chkScheme$ and its row index.
        var box = Regex.Match(page, "name=\"(chkScheme\\$\\d+)\" value=\"" + long.Parse(off) + "\"").Groups[1].Value;
        Assert.NotEqual("", box);
        // Posts only off's checkbox, with the same unpadded value, along with the search fields
        // again.
        await browser.Post("btnUpdate", ("txtAreaName", tag), ("txtAreaID", area), ("txtFromDt", "01-May-2041"), ("txtToDt", "31-May-2041"), (box, long.Parse(off).ToString()));
        Assert.Equal(false, Db.Positional("SELECT Active FROM SchemeMaster WHERE Id = @p0", new object[] { off }));
        // The scheme that was not posted keeps Active true.
        Assert.Equal(true, Db.Positional("SELECT Active FROM SchemeMaster WHERE Id = @p0", new object[] { on }));
    }

    [Fact]
    public async Task SalesDetailsRemarksReportShowsTheDistributorsRemarksAndExportsThem()
    {
        // The distributor is moved to a new area that the Admin user is mapped to, and that area
        // gets its own AreaParentList row, before the screen is opened.
        string tag = Tag("179R"), dist = Distributor(tag + " Dealer"), area = NewId();
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Run("UPDATE PDistributor SET AreaId = @p0 WHERE DistributorId = @p1", area, dist);
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0)", area, tag);
        Run("INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, Remark) VALUES (@p0, @p1, @p2)", dist, "V" + tag, tag + " urgent");
        // The finally removes the Admin user's mapping to this area even when an assertion fails.
        try
        {
            using var browser = await Screen("35.000", "3904.000", "SalesDetailsRemarksReport.aspx");
            Assert.Contains(">" + tag + " Dealer</option>", browser.Html);
            // btnImport with the distributor selected shows its SalesAdditionalDetails row; both
            // the remark and the voucher number are checked.
            var page = await browser.Post("btnImport", ("ddlDistributor", dist));
            Assert.Contains(tag + " urgent", page);
            Assert.Contains("V" + tag, page);
            Assert.Contains(tag + " urgent", Browser.FileText(await browser.PostForPopupFile("btnExportToExcel", ("ddlDistributor", dist))));
        }
        finally
        {
            Run("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }

    // The invoice's dealer, party and lines, with its bill amount.
    [Fact]
    public async Task InvoiceDetailsShowsTheInvoicesPartyLinesAndAmount()
    {
        // item and cust are fresh ids; the Sales lines refer to them and to the customer code C
        // plus the tag.
        string tag = Tag("179I"), dist = Distributor(tag + " Dealer"), item = NewId(), cust = NewId();
        Run("INSERT INTO PItem (ItemId, Item, ItemAlias) VALUES (@p0, @p1, @p2)", item, tag + " Soap", "S" + tag);
        // The link's InsertDate is before the invoice date, so the party's name and address are
        // shown; the later-linked case is checked in
        // InvoiceDetailsSaysWhenThePartyWasLinkedAfterTheInvoice.
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, Address, TargetId, InsertDate) VALUES (@p0, @p1, @p2, 'Main Road', @p3, '2041-01-01')", dist, "C" + tag, tag + " Shop", cust);
        // Two lines of one invoice: 4 at 2.5 is 10 and 2 at 10 is 20, so the bill amount is 30.
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, '2041-03-05', @p2, @p3, @p4, 4, 2.5), (@p0, @p1, '2041-03-05', @p2, @p3, @p4, 2, 10)",
            dist, "INV" + tag, "C" + tag, cust, item);
        using var browser = await Screen("35.000", "3905.000", "InvoiceDetails.aspx");
        // The invoice is chosen only through the query string: distributor, voucher number and
        // voucher date.
        var page = await browser.Open("InvoiceDetails.aspx?DistId=" + dist + "&Invoice=INV" + tag + "&InvoiceDate=2041-03-05");
        Assert.Contains("Dealer : " + tag + " Dealer", page);
        Assert.Contains("Sold To : " + tag + " Shop", page);
        Assert.Contains("Address : Main Road", page);
        Assert.Contains(tag + " Soap", page);
        Assert.Contains("Bill Amount :30", page);
    }

    // History lists the lines that a differential import took out of the invoice (UNLINKEDSALES_DEL_LOG, prInvoiceInquery
    // mode 4), not another invoice's; an invoice with none says so.
    [Fact]
    public async Task InvoiceDetailsHistoryListsTheInvoicesLoggedLines()
    {
        // cust is the linked customer of both invoices, INV and NEW, written below.
        string tag = Tag("179H"), dist = Distributor(tag + " Dealer"), cust = NewId();
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId, InsertDate) VALUES (@p0, @p1, @p2, @p3, '2041-01-01')", dist, "C" + tag, tag + " Shop", cust);
        // Two invoices on the same date: INV has a logged line and NEW has none.
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, '2041-03-05', @p2, @p3, @p4, 1, 1), (@p0, @p5, '2041-03-05', @p2, @p3, @p4, 1, 1)",
            dist, "INV" + tag, "C" + tag, cust, NewId(), "NEW" + tag);
        Run("INSERT INTO UNLINKEDSALES_DEL_LOG (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, LogDate) VALUES (@p0, @p1, '2041-03-05', @p2, @p3, 7, 1, '2041-03-09 10:30:00'), (@p0, @p4, '2041-03-05', @p2, @p5, 3, 0, '2041-03-09 10:30:00')",
            dist, "INV" + tag, "C" + tag, "I" + tag, "OTHER" + tag, "X" + tag);
        using var browser = await Screen("35.000", "3905.000", "InvoiceDetails.aspx");
        // The invoice is opened before History is posted, so the postback is made on that
        // invoice's page.
        await browser.Open("InvoiceDetails.aspx?DistId=" + dist + "&Invoice=INV" + tag + "&InvoiceDate=2041-03-05");
        var page = await browser.Post("btnHistory");
        // [.0]* lets the quantities be rendered as 7, 7.0, 7.00 and so on.
        Assert.Matches("<td>I" + tag + "</td><td>7[.0]*</td><td>1[.0]*</td><td>2041-03-09 10:30:00</td>", page);
        Assert.DoesNotContain("X" + tag, page);
        Assert.DoesNotContain("Record not found", page);
        // NEW has no log row, so its History reports Record not found.
        await browser.Open("InvoiceDetails.aspx?DistId=" + dist + "&Invoice=NEW" + tag + "&InvoiceDate=2041-03-05");
        Assert.Contains("Record not found", await browser.Post("btnHistory"));
    }

    // The party was linked after the invoice's date: the page says so.
    [Fact]
    public async Task InvoiceDetailsSaysWhenThePartyWasLinkedAfterTheInvoice()
    {
        string tag = Tag("179J"), dist = Distributor(tag + " Dealer"), cust = NewId();
        // The InsertDate falls after the invoice date, so the page shows the message in place of
        // the Sold To line.
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId, InsertDate) VALUES (@p0, @p1, @p2, @p3, '2041-06-01')", dist, "C" + tag, tag + " Shop", cust);
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, @p1, '2041-03-05', @p2, @p3, @p4, 1, 1)",
            dist, "INV" + tag, "C" + tag, cust, NewId());
        using var browser = await Screen("35.000", "3905.000", "InvoiceDetails.aspx");
        var page = await browser.Open("InvoiceDetails.aspx?DistId=" + dist + "&Invoice=INV" + tag + "&InvoiceDate=2041-03-05");
        Assert.Contains("CustomerLink insertdate is greater than invoicedate", page);
        Assert.DoesNotContain("Sold To : " + tag, page);
    }

    // The blank files set aside at import (MovedBlankFiles, named _<ERP code>_<type>.txt) are listed by distributor with
    // their date range; Process sends the approved one on to the differential folder and deletes the one marked Delete.
    [Fact]
    public async Task ApprovalImportBlankFilesApprovesOneFileOnAndDeletesAnother()
    {
        // Walks up from the test output folder to the first folder holding site/web.config, to
        // reach the site's own MovedBlankFiles and PeriodRejectedDiff folders.
        var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory);
        while (!System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "site", "web.config"))) dir = dir.Parent;
        string moved = System.IO.Path.Combine(dir.FullName, "site", "MovedBlankFiles"), diff = System.IO.Path.Combine(dir.FullName, "site", "PeriodRejectedDiff");
        // Empties MovedBlankFiles first, so Go reports no files before this test writes its two.
        foreach (var f in System.IO.Directory.GetFiles(moved)) System.IO.File.Delete(f);
        using var browser = await Screen("30.000", "3908.000", "ApprovalImportBlankFiles.aspx");
        Assert.Contains("Files not found for approval process", await browser.Post("btnGo"));

        // Both files carry the tag, which is also set as the distributor's ERPCode, so each is
        // listed under this distributor.
        string tag = Tag("179A"), dist = Distributor(tag + " Dealer"), keep = "BLK_" + tag + "_SALE", drop = "BLK_" + tag + "_STOCK";
        Run("UPDATE PDistributor SET ERPCode = @p0 WHERE DistributorId = @p1", tag, dist);
        foreach (var f in new[] { keep, drop })
            System.IO.File.WriteAllText(System.IO.Path.Combine(moved, f + ".txt"), "DATERANGE,\"01-Mar-2041\",\"31-Mar-2041\"\r\n");
        var page = await browser.Post("btnGo");
        Assert.Contains(tag + " Dealer", page);
        Assert.Contains("01-Mar-2041-31-Mar-2041", page);
        // Returns the name of the radio group in the row that shows the file, read from its
        // rdbApproved option; the Delete option shares that name, so posting rdbDelete under it
        // chooses Delete.
        string Group(string file) => Regex.Match(page, "<tr[^>]*>(?:(?!</tr>).)*>" + file + "<(?:(?!</tr>).)*name=\"([^\"]+)\" value=\"rdbApproved\"", RegexOptions.Singleline).Groups[1].Value;
        // One Process post carries keep as approved and drop as marked Delete.
        page = await browser.Post("btnProcess", (Group(keep), "rdbApproved"), (Group(drop), "rdbDelete"));
        Assert.Contains("Approved files are submitted for next importing.", page);
        // The approved file is now in PeriodRejectedDiff and the deleted one is not;
        // MovedBlankFiles is empty because both files left it.
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(diff, keep + ".txt")));
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(diff, drop + ".txt")));
        Assert.Empty(System.IO.Directory.GetFiles(moved));
    }

    // A blank file with two DATERANGE lines is listed once for each of them.
    [Fact]
    public async Task ApprovalImportBlankFilesListsAFileOnceForEachDateRange()
    {
        // The same folder, found here through Browser.SiteFolder and emptied for the same reason.
        string moved = System.IO.Path.Combine(Browser.SiteFolder(), "MovedBlankFiles");
        foreach (var f in System.IO.Directory.GetFiles(moved)) System.IO.File.Delete(f);
        string tag = Tag("179D"), dist = Distributor(tag + " Dealer"), file = System.IO.Path.Combine(moved, "BLK_" + tag + "_SALE.txt");
        Run("UPDATE PDistributor SET ERPCode = @p0 WHERE DistributorId = @p1", tag, dist);
        // Two DATERANGE lines in one file, each expected as its own listed row.
        System.IO.File.WriteAllText(file, "DATERANGE,\"01-Mar-2041\",\"15-Mar-2041\"\r\nDATERANGE,\"16-Mar-2041\",\"31-Mar-2041\"\r\n");
        try
        {
            using var browser = await Screen("30.000", "3908.000", "ApprovalImportBlankFiles.aspx");
            var page = await browser.Post("btnGo");
            Assert.Contains("01-Mar-2041-15-Mar-2041", page);
            Assert.Contains("16-Mar-2041-31-Mar-2041", page);
        }
        finally { System.IO.File.Delete(file); }
    }
}
