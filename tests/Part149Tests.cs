/*
 * The tests write company purchases, distributors, items, template rows and portal order files
 * themselves. Each test opens its screen from the admin menu through Screen, posts the page's
 * form, and matches the rendered cells, the exported files or the database rows. The DSR test runs
 * a linked search and then an unlinked search on one page. The purchase order test writes JSON
 * files under the POPORTAL_DATA folder for the report to read. The template tests build a template
 * through its two popups, returning to the main page each time, or insert the rows and then drive
 * the column popup's grid.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 149: DSR Report (Reports), the distributors' linked company purchases shown and exported as CSV, and the unlinked ones; Purchase Order Report
// (Reports), the orders that the purchase-order portal stand-in (stubs/poportal) holds, shown and downloaded; Selsalix
// Template Details (Administration), a master template's definition in its add mode, saved with the columns and relations
// of its two popups (324's SelsalixTemplateColumnDetails and SelsalixTemplateTableRelations). No page in the build makes
// company purchases or portal orders, so the tests write their own to the database and to the portal stand-in.
public class Part149Tests
{
    /// <summary>
    /// Each pair binds a value to its named parameter. Callers read the result as one value: an ID,
    /// a count or joined text.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// For example, 1234567 pads to 000000001234567, and Substring(9) of that gives the tag 234567.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Opens the page from the menu group and button given. Each test gets its own browser this
    /// way.
    /// </summary>
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    [Fact]
    public async Task DsrReportListsTheLinkedPurchasesOfTheDistributorDivisionAndDatesAndExportsThem()
    {
        string tag = "P149 " + NewId().Substring(9), dist = NewId(), area = NewId(), item = NewId(), other = NewId(), div = NewId();
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @A, @A);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@D, @N, @E, @A, 1);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division, BPC, IsActive) VALUES (@I, @T + ' Soap', @V, @T + ' Div', 24, 1);" +
            "INSERT INTO PItem (ItemId, Item, DivisionId, Division, BPC, IsActive) VALUES (@O, @T + ' Oil', @O, @T + ' Other Div', 12, 1);" +
            "INSERT INTO CompanyPurchases (ItemCode, ItemId, DistributorId, VoucherNumber, VoucherDate, PurchaseQuantity, FreeQuantity, SupplierId, SupplierCode, InsertedDate) VALUES" +
            " ('S1', @I, @D, @T + '-V1', '2026-03-05', 40, 2, 'SUP1', 'SC1', '2026-03-06'), ('S1', @I, @D, @T + '-V2', '2026-05-01', 7, 0, 'SUP1', 'SC1', '2026-05-02')," +
            " ('O1', @O, @D, @T + '-V3', '2026-03-07', 9, 0, 'SUP1', 'SC1', '2026-03-08')",
            ("@A", area), ("@D", dist), ("@N", tag + " Dist"), ("@E", "E" + dist.Substring(9)), ("@I", item), ("@O", other), ("@V", div), ("@T", tag));

        using var browser = await Screen("35.000", "3490.000", "DSRReport.aspx");
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
        Assert.Contains($"<option value=\"{div}\">{tag} Div</option>", browser.Html);
        // rbnType 0 is the linked report.
        var page = await browser.Post("btnSearch", ("rbnType", "0"), ("ddlDistributor", dist), ("ddlDivision", div), ("txtFromDate", "2026-03-01"), ("txtToDate", "2026-03-31"));
        // Cells gives the pattern for one row's cells in order. The stored 2026-03-05 shows as
        // 05-Mar-2026.
        Assert.Matches(Browser.Cells(dist, tag + " Dist", "E" + dist.Substring(9), tag + "-V1", "05-Mar-2026", "SUP1", "SC1", item, "S1"), page);
        Assert.DoesNotContain(tag + "-V2", page);  // after the dates
        Assert.DoesNotContain(tag + "-V3", page);  // another division

        // The export repeats the report type and asks for CSV. It holds the same filtered lines as
        // the page: V1 in, V3 out.
        var csv = Browser.FileText(await browser.PostForFile("btnExport", ("rbnType", "0"), ("cmbFormat", "CSV")));
        Assert.Contains("Linked DSR Report", csv);
        Assert.Contains(tag + "-V1", csv);
        Assert.DoesNotContain(tag + "-V3", csv);

        // Unlinked: the lines whose item code is an item's alias, of a supplier code linked for the distributor.
        Run("UPDATE PItem SET ItemAlias = @T + '-U' WHERE ItemId = @I; INSERT INTO SupplierLink (Code, DistributorId, TargetId) VALUES ('SC9', @D, 'SUP9');" +
            "INSERT INTO UnlinkedCompanyPurchases (ItemCode, ERPCode, SupplierCode, VoucherNumber, VoucherDate, PurchaseQuantity, FreeQuantity, BottlePerCase) VALUES (@T + '-U', @E, 'SC9', @T + '-V4', '2026-03-09', 3, 1, 6)",
            ("@T", tag), ("@I", item), ("@D", dist), ("@E", "E" + dist.Substring(9)));
        // Unlinked, with no division sent. V4 stores only an item code and a supplier code, yet
        // its row shows the item's id, found by alias tag-U, and SUP9, the target that
        // SupplierLink gives SC9 for this distributor.
        page = await browser.Post("btnSearch", ("rbnType", "1"), ("ddlDistributor", dist), ("txtFromDate", "2026-03-01"), ("txtToDate", "2026-03-31"));
        Assert.Matches(Browser.Cells(dist, tag + " Dist", "E" + dist.Substring(9), tag + "-V4", "09-Mar-2026", "SUP9", "SC9", item, tag + "-U"), page);
    }

    /// <summary>
    /// Makes a distributor-type user (Type 3) with its distributor, area and one item, and maps the
    /// admin to that area. The test then expects this distributor in the page's list; the ids
    /// returned are the ones the portal files name.
    /// </summary>
    static (string Dist, string Item) PortalDistributor(string tag)
    {
        string user = NewId(), dist = NewId(), area = NewId(), item = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@U, @N, @U, 'x', 3, 1);" +
            "INSERT INTO DistributorMaster (Id, UserId) VALUES (@D, @U); INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@D, 'AREA', @A);" +
            "INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @A, @A); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @A);" +
            "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, UserId, IsActive) VALUES (@D, @N, @D, @U, 1);" +
            "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @N + ' Soap', 1)",
            ("@U", user), ("@N", tag + " Dist"), ("@D", dist), ("@A", area), ("@I", item));
        return (dist, item);
    }

    [Fact]
    public async Task PurchaseOrderReportShowsThePortalsOrderLinesOfTheDistributorAndDatesAndDownloadsThem()
    {
        string tag = "P149 " + NewId().Substring(9);
        var (dist, item) = PortalDistributor(tag);
        // The files go under the folder that POPORTAL_DATA names. Path.Combine throws on a null
        // path, so the variable must be set.
        string data = Environment.GetEnvironmentVariable("POPORTAL_DATA"), number = "PO149-" + dist.Substring(9);
        // The distributor's price list: CP 12.40 and MOQ 6 appear as the row's price and MOQ
        // cells.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "pricelists")).FullName, dist + ".json"),
            $"[{{\"ModelId\":\"{item}\",\"Model\":\"{tag} Soap\",\"CP\":\"12.40\",\"MOQ\":\"6\"}}]");
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "distributors")).FullName, dist + ".json"),
            $"{{\"Code\":\"C{dist.Substring(9)}\",\"Name\":\"{tag} Dist\"}}");
        var orders = Directory.CreateDirectory(Path.Combine(data, "orders")).FullName;
        // Two orders, each in its own randomly named file. The first is on 10 March for 5 units,
        // valued 5 × 12.40 = 62.00. The second, with an L suffix, is on 10 June for 3 units
        // (37.20).
        foreach (var (no, date, qty) in new[] { (number, "10/Mar/2026", 5), (number + "L", "10/Jun/2026", 3) })
            File.WriteAllText(Path.Combine(orders, Random.Shared.Next(100000000, int.MaxValue) + ".json"),
                $"{{\"Id\":1,\"DistributorId\":\"{dist}\",\"OrderDate\":\"{date}\",\"OrderNumber\":\"{no}\",\"IsApproved\":1,\"NextApprovarId\":\"\"," +
                $"\"PurchaseOrderDetails\":[{{\"Id\":1,\"PurchaseOrderMasterId\":1,\"ItemId\":\"{item}\",\"OrderQuantity\":\"{qty}\",\"OrderValue\":\"{qty * 12.40m:0.00}\"}}]}}");

        using var browser = await Screen("35.000", "3491.000", "PurchaseOrderReport.aspx");
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
        var page = await browser.Post("btnGo", ("cboDistributor", dist), ("cboFromDate", "2026-03-01"), ("cboToDate", "2026-03-31"));
        // The expected row has the order date as 10-Mar-2026 and the code C plus six digits from
        // the distributors file. MOQ 6, quantity 5, price 12.40 and value 62.00 follow, and
        // IsApproved 1 shows as Approved.
        Assert.Matches(Browser.Cells(number, "10-Mar-2026", "C" + dist.Substring(9), tag + " Dist", tag + " Soap", "6", "5", "12.40", "62.00", "Approved"), page);
        Assert.DoesNotContain(number + "L", page);  // ordered after the To date

        // The download comes from a popup window, read as a file.
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnDownloadReport"));
        Assert.Contains("Purchase Order Report", sheet);
        Assert.Contains("Order No", sheet);
        Assert.Contains(number, sheet);
        Assert.DoesNotContain(number + "L", sheet);
    }

    [Fact]
    public async Task PurchaseOrderReportRefusesAFromDateAfterTheToDate()
    {
        using var browser = await Screen("35.000", "3491.000", "PurchaseOrderReport.aspx");
        // The From date is after the To date, so the search is refused and no download button is
        // rendered.
        var page = await browser.Post("btnGo", ("cboFromDate", "2026-03-31"), ("cboToDate", "2026-03-01"));
        Assert.Contains("From Date must be less than toDate.", page);
        Assert.DoesNotContain("id=\"btnDownloadReport\"", page);
    }

    [Fact]
    public async Task TemplateDetailsOpensATemplateInItsUpdateMode()
    {
        var name = "149 Holidays " + NewId().Substring(9);  // hidden: 028's import lists every visible insert template
        // SCOPE_IDENTITY returns the new identity as a numeric value; Convert.ToString makes it
        // the text used in the query string.
        var id = Convert.ToString(Run("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES (@N, 'Master', 0, 0); SELECT SCOPE_IDENTITY()", ("@N", name)));
        using var browser = await Screen("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        Assert.Contains("Add: New", browser.Html);
        // With no id the page is in add mode. Opened on ?id=, its heading names the template and
        // the hidden field holds its id.
        var page = await browser.Open("SelsalixTemplateDetails.aspx?id=" + id);
        Assert.Contains("Update: " + name, page);
        Assert.Matches("name=\"hdfTemplateMasterId\"[^>]*value=\"" + id + "\"", page);
    }

    // The popup that one of the page's Add buttons opens (its window.open script), in the same browser session.
    static async Task<string> Popup(Browser browser, string button) =>
        await browser.Open(Regex.Unescape(Regex.Match(await browser.Post(button), @"location\.href='([^']+)'").Groups[1].Value));

    [Fact]
    public async Task TemplateDetailsSavesTheTemplateWithTheColumnsAndRelationsOfItsPopups()
    {
        var name = "149 Holidays " + NewId().Substring(9);  // hidden: 028's import lists every visible insert template
        var rule = Random.Shared.Next(100000, int.MaxValue).ToString();
        // A TemplateRules row, so the column popup has this rule to choose in ddlValRuleId.
        Run("INSERT INTO TemplateRules (RuleId, SourceControlID, SourceValue, TargetValue) VALUES (@R, 'x.AREA', 'A', 'B')", ("@R", rule));
        using var browser = await Screen("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        // The main page's address and markup, kept so that Back can restore it after each popup
        // replaces the browser's current page.
        Uri url = browser.Url; string html = browser.Html;

        // Add Columns: the template's holiday-remarks column; a column without its rule is refused.
        async Task AddColumn()
        {
            // Changing the base table is posted as its own event, so the column list loads before
            // the grid row is added. The row is refused without a rule and accepted with one. Save
            // and then btnAddToDtails close the popup, and the main page's later Add writes the
            // column.
            Assert.Contains("Add: New", await Popup(browser, "btnAddNewColumn"));
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBaseTable"), ("ddlBaseTable", "HolidayMaster"));
            (string, string)[] column = { ("txtColumnSequance", "1"), ("txtColumnName", "Remark"), ("txtColumnWidth", "50"), ("ddlBaseTable", "HolidayMaster"),
                ("ddlBaseTableColumn", "Remarks"), ("chkVisible", "on"), ("chkIsCompulsary", "on") };
            Assert.Contains("alert('select RuleId');", await browser.Post("btnAddGrid", column));
            // The spread repeats the column's fields with the rule added.
            Assert.Matches("<td>Remark</td><td>50</td><td>HolidayMaster</td><td>Remarks</td>", await browser.Post("btnAddGrid", [.. column, ("ddlValRuleId", rule)]));
            await browser.Post("btnSave");
            Assert.Contains("self.window.close()", await browser.Post("btnAddToDtails"));
            browser.Back(url, html);
        }
        async Task<object> Save(string template)
        {
            // Adds the template as a Master insert template, then finds its Id by name, with
            // Visible 0 and IsUpdate 0.
            Assert.Contains("self.window.close()", await browser.Post("btnAdd", ("txtTemplateName", template), ("ddlTemplateType", "Master"), ("TemplateMode", "rbtInsertTemplate")));
            return Run("SELECT Id FROM SelsalixTemplateMaster WHERE TemplateName = @N AND TemplateType = 'Master' AND Visible = 0 AND IsUpdate = 0", ("@N", template));
        }
        await AddColumn();

        // Add Table Relations: the holiday's id into the customer's id column.
        await Popup(browser, "btnAddTableRelations");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBaseTable"), ("ddlBaseTable", "HolidayMaster"));
        // Each dropdown change posts back with the earlier choices. The base table loads its
        // columns, then the reference table loads its own.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlReferenceTable"), ("ddlBaseTable", "HolidayMaster"), ("ddlBaseTableColumn", "Id"), ("ddlReferenceTable", "PCustomer"));
        Assert.Contains("<td>HolidayMaster</td><td>Id</td><td>PCustomer</td><td>CustomerId</td>", await browser.Post("btnAddGrid",
            ("ddlBaseTable", "HolidayMaster"), ("ddlBaseTableColumn", "Id"), ("ddlReferenceTable", "PCustomer"), ("ddlReferenceTableColumn", "CustomerId")));
        Assert.Contains("self.window.close()", await browser.Post("btnAddToDtails"));
        browser.Back(url, html);

        var id = await Save(name);
        // One joined line checks every saved field: name Remark, sequence 1, table and column,
        // compulsory 1 from the ticked box, width 50 and the rule.
        Assert.Equal("Remark|1|HolidayMaster|Remarks|1|50|" + rule, Run("SELECT ColumnName + '|' + CAST(d.Sequence AS varchar) + '|' + BaseTable + '|' + BaseTableColumn + '|' + CAST(IsCompulsory AS varchar)" +
            " + '|' + ColumnWidth + '|' + CAST(RuleId AS varchar) FROM SelsalixTemplateDetails d JOIN SelsalixTemplateDetailsValidation v ON v.TemplateDetailsId = d.Id WHERE d.TemplateMasterId = @T", ("@T", id)));
        Assert.Equal("HolidayMaster|Id|PCustomer|CustomerId", Run("SELECT BaseTable + '|' + BaseTableColumn + '|' + RefrenceTable + '|' + ReferenceColumn FROM SelsalixMasterRelation WHERE TemplateId = @T", ("@T", id)));

        // The next template of the session, with a column and no relations, is saved without the first one's relations.
        await browser.Open("SelsalixTemplateDetails.aspx");
        // AddColumn captures url and html, so reassigning them here makes its Back return to the
        // new page.
        url = browser.Url; html = browser.Html;
        await AddColumn();
        id = await Save(name + " B");
        // One column and no relation rows show that the second template did not inherit the first
        // one's relations.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateDetails WHERE TemplateMasterId = @T", ("@T", id))));
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixMasterRelation WHERE TemplateId = @T", ("@T", id))));
    }

    [Fact]
    public async Task TemplateColumnDeletedInItsPopupStaysInAnotherTemplate()
    {
        // Two templates with a column of the same name: the column popup of the first deletes only its own.
        var column = "149 Col " + NewId().Substring(9);
        var rule = Random.Shared.Next(100000, int.MaxValue).ToString();
        Run("INSERT INTO TemplateRules (RuleId, SourceControlID, SourceValue, TargetValue) VALUES (@R, 'x.AREA', 'A', 'B')", ("@R", rule));
        // Inserts a template named like the column, with one detail row and its validation row.
        // Called twice, it gives two templates with a column of the same name.
        string Template()
        {
            var id = Convert.ToString(Run("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES (@N, 'Master', 0, 0); SELECT SCOPE_IDENTITY()", ("@N", column)));
            var detail = Run("INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, Sequence, BaseTable, BaseTableColumn, Visible, IsPrimary) VALUES (@T, @C, 1, 'HolidayMaster', 'Remarks', 1, 0); SELECT SCOPE_IDENTITY()", ("@T", id), ("@C", column));
            Run("INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, ColumnWidth, RuleId) VALUES (@D, '50', @R)", ("@D", detail), ("@R", rule));
            return id;
        }
        string first = Template(), second = Template();
        using var browser = await Screen("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        Assert.Contains("<td>" + column + "</td>", await browser.Open("SelsalixTemplateColumnDetails.aspx?ID=" + first));
        // The grid's Delete$0 row command targets the first listed row, the first template's
        // column.
        await browser.Post("none", ("__EVENTTARGET", "gvColumnDetails"), ("__EVENTARGUMENT", "Delete$0"));
        // The first template has no column left, while the second keeps its own.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateDetails WHERE TemplateMasterId = @T", ("@T", first))));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateDetails WHERE TemplateMasterId = @T AND ColumnName = @C", ("@T", second), ("@C", column))));
    }

    [Fact]
    public async Task TemplateColumnEditedInItsPopupIsSaved()
    {
        // A saved template's column, opened in the column popup: Edit, a new width, Update.
        var column = "149 Col " + NewId().Substring(9);
        var rule = Random.Shared.Next(100000, int.MaxValue).ToString();
        Run("INSERT INTO TemplateRules (RuleId, SourceControlID, SourceValue, TargetValue) VALUES (@R, 'x.AREA', 'A', 'B')", ("@R", rule));
        var id = Convert.ToString(Run("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES (@N, 'Master', 0, 0); SELECT SCOPE_IDENTITY()", ("@N", column)));
        var detail = Run("INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, Sequence, BaseTable, BaseTableColumn, Visible, IsPrimary) VALUES (@T, @C, 1, 'HolidayMaster', 'Remarks', 1, 0); SELECT SCOPE_IDENTITY()", ("@T", id), ("@C", column));
        // A validation row with every flag 0, width 50 and the rule.
        Run("INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, IsCompulsory, IsDuplicate, IsBit, IsIDValidation, IsNumericValidation, ColumnWidth, RuleId) VALUES (@D, 0, 0, 0, 0, 0, '50', @R)", ("@D", detail), ("@R", rule));
        using var browser = await Screen("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        await browser.Open("SelsalixTemplateColumnDetails.aspx?ID=" + id);
        // Edit$0 puts the first row in edit mode. btnAddGrid then posts width 80 with the column's
        // table, column and rule. The query reads the same detail Id, so the edit updated that row
        // in place.
        await browser.Post("none", ("__EVENTTARGET", "gvColumnDetails"), ("__EVENTARGUMENT", "Edit$0"));
        await browser.Post("btnAddGrid", ("txtColumnWidth", "80"), ("ddlBaseTable", "HolidayMaster"), ("ddlBaseTableColumn", "Remarks"), ("ddlValRuleId", rule));
        Assert.Equal(column + "|80", Run("SELECT ColumnName + '|' + ColumnWidth FROM SelsalixTemplateDetails d JOIN SelsalixTemplateDetailsValidation v ON v.TemplateDetailsId = d.Id WHERE d.Id = @D", ("@D", detail)));
    }

    [Fact]
    public async Task TemplateDetailsAsksForTheTemplateName()
    {
        using var browser = await Screen("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        // A name of only spaces counts as blank and is refused.
        var page = await browser.Post("btnAdd", ("txtTemplateName", "  "));
        Assert.Contains("alert('Please enter Template Name');", page);
    }
}
