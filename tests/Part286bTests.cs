/*
 * Checks five report and transaction screens end to end. Each test writes its own users,
 * customers, items and transactions under fresh ids, opens the screen as the admin through
 * Browser, posts the form and matches the rendered HTML or the exported file. Names carry digits
 * of a new id, so one run's rows differ from another's and from existing data. Where a test writes
 * data, it puts rows outside the chosen dates as well, so the expected figures only hold if the
 * screen filters by date. Only the audit module row and the admin's area mapping are deleted
 * afterwards; the other inserted rows stay in the database.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 286, second half: Target Vs Achievement Brandwise (Reports) and Update Sales Additional Details (Transactions).
// No page in the build makes salesmen's targets, customers, sales or their additional details, so the tests write
// their own to the database stand-in.
public class Part286bTests
{
    /// <summary>
    /// Used as ParentId in OrganizationTree, inside a customer's ParentIdList and as UserId in
    /// UserAreaMapping, so the rows written here sit under this user, and the dropdown checks
    /// expect them among the admin's choices.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Draws from 1000000 up to int.MaxValue (exclusive), which is 7 to 10 digits, and pads to 15
    /// with leading zeros: 1234567 gives 000000001234567, and its Substring(7), 01234567, is the
    /// tail the tags use.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Builds a regex for adjacent cells holding exactly these values in order, each allowing
    /// attributes and surrounding whitespace around its escaped text; an empty string matches an
    /// empty cell, so Cells("1", "A") matches &lt;td&gt;1&lt;/td&gt;&lt;td class=x&gt; A
    /// &lt;/td&gt; but not a row with another cell between them.
    /// </summary>
    static string Cells(params string[] values) => string.Join("", Array.ConvertAll(values, v => "<td[^>]*>\\s*" + Regex.Escape(v) + "\\s*</td>"));

    [Fact]
    public async Task BrandwiseShowsTheSalesmansTargetsAgainstHisSalesBetweenTheDates()
    {
        string salesman = NewId(), customer = NewId(), division = NewId(), brand = NewId(), item = NewId();
        var tag = "P286B " + salesman.Substring(7);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", salesman, tag + " Salesman");
        // The salesman goes under Admin, and the test then expects him among the cmbSalesman
        // options.
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Shop");
        // Links the customer, in the item's division, to the salesman; every sale below is made to
        // this customer.
        Sql("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", customer, division, salesman);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, Division, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)", item, tag + " Soap", brand, tag + " Brand", division, tag + " Division");
        // Targets of 2024-2025: May 100, June 120 (in the dates), July 150 (after).
        foreach (var (month, qty) in new[] { (5, 100), (6, 120), (7, 150) })
            Sql("INSERT INTO SalesmanTarget (UserId, ItemId, Year, Month, Quantity, TargetType) VALUES (@p0, @p1, '2024-2025', @p2, @p3, 0)", salesman, item, month, qty);
        // Sold: May 90, June 30 (in the dates), July 500 (after).
        foreach (var (date, qty) in new[] { ("2024-05-15", 90), ("2024-06-20", 30), ("2024-07-01", 500) })
            Sql("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P286B', @p0, @p1, @p2, @p3)", DateTime.Parse(date), customer, item, qty);

        using var browser = await Browser.AdminOnScreen("35.000", "4670.000", "TargetVsAchivementBrandwise.aspx");
        Assert.Contains($"<option value=\"{salesman}\">{tag} Salesman</option>", browser.Html);
        // Dates go in as dd-MMM-yyyy text, and the range covers May and June 2024 but leaves July
        // out.
        var page = await browser.Post("btnGenerate", ("cmbSalesman", salesman), ("txtFromDate", "01-May-2024"), ("txtToDate", "30-Jun-2024"));
        // Target 220, achieved 120: 54.55%.
        Assert.Matches(Cells("1", tag + " Brand", "220.00", "120.00", "54.55"), page);
        // With a single brand, the grand total row has an empty first cell and the same figures;
        // had July counted, both rows would read 370.00 against 620.00.
        Assert.Matches(Cells("", "GRANDTOTAL", "220.00", "120.00", "54.55"), page);
    }

    [Fact]
    public async Task UpdateSalesAdditionalDetailsListsTheDistributorsVouchersWithTheirSurgeonAndRepresentative()
    {
        // other is a second distributor with no sales, used for the empty search at the end.
        string distributor = NewId(), customer = NewId(), rep = NewId(), other = NewId();
        var tag = "P286B " + distributor.Substring(7);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", distributor, tag + " Distributor");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1)", other, tag + " Idle Distributor");
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Hospital");
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", rep, tag + " Rep");
        Sql("INSERT INTO SurgeonMaster (SurgeonName) VALUES (@p0)", tag + " Surgeon");
        // SurgeonMaster's Id is not given on insert, so it is read back by name and turned into
        // the text the cells show.
        var surgeon = Convert.ToString(Db.Positional("SELECT Id FROM SurgeonMaster WHERE SurgeonName = @p0", new object[] { tag + " Surgeon" }));
        // Two vouchers in May, one with its details; one in July (after the dates).
        foreach (var (voucher, date) in new[] { ("V1-" + tag, "2024-05-10"), ("V2-" + tag, "2024-05-11"), ("V3-" + tag, "2024-07-01") })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, @p1, @p2, @p3, '', 1)", distributor, voucher, DateTime.Parse(date), customer);
        // V2 gets no details and V3 falls after the dates, so only V1 should be listed; because V3
        // does have details, its absence shows that the date filter keeps it out.
        foreach (var voucher in new[] { "V1-" + tag, "V3-" + tag })
            Sql("INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId) VALUES (@p0, @p1, @p2, @p3, @p4)", distributor, voucher, customer, surgeon, rep);

        using var browser = await Browser.AdminOnScreen("45.000", "4671.000", "UpdateSalesAdditionalDetails.aspx");
        Assert.Contains($"<option value=\"{distributor}\">{tag} Distributor</option>", browser.Html);
        var page = await browser.Post("btnGo", ("ddlDistributor", distributor), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
        // The row runs distributor id, customer id, voucher, an empty cell rendered as &nbsp;,
        // then surgeon id and name, then rep id and name, all from the details row written above.
        Assert.Matches(Cells(distributor, customer, "V1-" + tag, "&nbsp;", surgeon, tag + " Surgeon", rep, tag + " Rep"), page);
        Assert.DoesNotContain("V2-" + tag, page);
        Assert.DoesNotContain("V3-" + tag, page);

        // The same dates for the distributor without sales must give the no-data message.
        page = await browser.Post("btnGo", ("ddlDistributor", other), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
        Assert.Contains("Data does not exists for selected criteria.", page);
    }

    [Fact]
    public async Task AuditLogReportExportsTheEntriesOfTheModuleChosen()
    {
        string user = NewId();
        var tag = "P286B " + user.Substring(7);
        // Two control names built from the id digits, so no other log rows share them; only page1
        // is tied to the module.
        string page1 = "P286B" + user.Substring(7) + "A.aspx", page2 = "P286B" + user.Substring(7) + "B.aspx";
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", user, tag + " Auditor");
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", user, Admin);
        Sql("INSERT INTO AuditLogReportControl (ModuleName, ControlName) VALUES (@p0, @p1)", tag + " Module", page1);
        var module = Convert.ToString(Db.Positional("SELECT Id FROM AuditLogReportControl WHERE ModuleName = @p0", new object[] { tag + " Module" }));
        // Only the first entry is both on the module's control and in May: the second is on page2,
        // and the third falls on June 2nd.
        foreach (var (control, description, date) in new[] { (page1, tag + " price changed", "2024-05-10 10:00"), (page2, tag + " other page", "2024-05-11 10:00"), (page1, tag + " too late", "2024-06-02 10:00") })
            Sql("INSERT INTO SelsalixAuditLog (UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue) VALUES (@p0, 'M1', @p1, @p2, @p3, 'Update', '10', '12')",
                user, DateTime.Parse(date), control, description);
        // The finally removes only the module row; the user and log rows stay.
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4672.000", "SelsalixAuditLogReport.aspx");
            Assert.Contains($"<option value=\"{module}\">{tag} Module</option>", browser.Html);
            // The export is posted from the same page after this search, with rblReportAs "D" and
            // HTML format, and the downloaded file's text is then read.
            await browser.Post("btSearch", ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"), ("ddlModules", module), ("rblReportAs", "D"));
            var file = Browser.FileText(await browser.PostForPopupFile("btnExcel", ("cmbFormat", "HTML")));
            Assert.Contains("Selsalix Audit Log Report", file);
            Assert.Contains(tag + " price changed", file);
            // The user's name comes from UserMaster, since the log row holds only the id.
            Assert.Contains(tag + " Auditor", file);
            Assert.DoesNotContain(tag + " other page", file);
            Assert.DoesNotContain(tag + " too late", file);
        }
        finally
        {
            Sql("DELETE FROM AuditLogReportControl WHERE ModuleName = @p0", tag + " Module");
        }
    }

    [Fact]
    public async Task AuditLogSearchThatFailsLeavesNoExportOfTheSearchBefore()
    {
        // Writes nothing and uses whatever log rows exist; a May search with no module chosen is
        // expected to succeed and enable Export.
        using var browser = await Browser.AdminOnScreen("35.000", "4672.000", "SelsalixAuditLogReport.aspx");
        Assert.Contains("value=\"Export\" id=\"btnExcel\"", await browser.Post("btSearch", ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"), ("rblReportAs", "D")));
        // Mai is not a month the date parser accepts, so this search fails, and Export must then
        // be disabled rather than still exporting the earlier May result.
        var page = await browser.Post("btSearch", ("txtFromDate", "01-Mai-2024"), ("txtToDate", "31-May-2024"), ("rblReportAs", "D"));
        Assert.Contains("Error while searching data.", page);
        Assert.Contains("value=\"Export\" disabled=\"disabled\" id=\"btnExcel\"", page);
    }

    [Fact]
    public async Task WeeklyPlanReportShowsThePlanBesideEachWeeksSales()
    {
        string tse = NewId(), customer = NewId(), division = NewId(), brand = NewId(), item = NewId();
        var tag = "P286B " + tse.Substring(7);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 2, 1)", tse, tag + " TSE");
        Sql("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", tse, Admin);
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", customer, tag + " Shop");
        // ParentIdList chains Admin to the TSE, and Salesman holds his name.
        Sql("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, ParentIdList, Salesman) VALUES (@p0, @p1, @p2, @p3, @p4)", customer, division, tse, Admin + "," + tse, tag + " TSE");
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, DivisionId, Division, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)", item, tag + " Soap", brand, tag + " Brand", division, tag + " Division");
        Sql("INSERT INTO BrandMonthWeekProjection (UserId, BrandId, Year, Month, Date, Week1, Week2, Week3, Week4) VALUES (@p0, @p1, 2024, 6, '2024-06-30', 10, 20, 30, 40)", tse, brand);
        // Sold in June: day 3 (week 1) 5, day 20 (week 3) 7 + 1, day 28 (week 4) 9; July 1st 100 (after).
        foreach (var (date, qty) in new[] { ("2024-06-03", 5), ("2024-06-20", 7), ("2024-06-21", 1), ("2024-06-28", 9), ("2024-07-01", 100) })
            Sql("INSERT INTO Sales (VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('P286B', @p0, @p1, @p2, @p3)", DateTime.Parse(date), customer, item, qty);

        using var browser = await Browser.AdminOnScreen("35.000", "4673.000", "WeeklyPlanReport.aspx");
        Assert.Contains($"<option value=\"{tse}\">{tag} TSE</option>", browser.Html);
        var page = await browser.Post("btnGenerate");
        Assert.Contains("Salesman,Month or Year are not selected", page);

        // Raises a postback with ddlTSE as event target, as a change of the salesman list would,
        // and expects it to fill the brand list for him.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTSE"), ("ddlTSE", tse));
        Assert.Contains($"<option value=\"{brand}\">{tag} Brand</option>", page);
        page = await browser.Post("btnGenerate", ("ddlTSE", tse), ("ddlYear", "2024"), ("ddlMonth", "6"));
        // Weekly sales: 5 in week 1, none in week 2, 7 + 1 = 8 for the 20th and 21st in week 3,
        // and 9 in week 4; the 100 sold on July 1st must not reach week 4.
        Assert.Matches(Cells(tag + " Brand", "10", "20", "30", "40", "5.00", "0.00", "8.00", "9.00"), page);
    }

    [Fact]
    public async Task PackwiseSalesPlanningPlansWhatTheStockNormAsksForAndExportsIt()
    {
        string area = NewId(), distributor = NewId(), brand = NewId(), item = NewId();
        var tag = "P286B " + area.Substring(7);
        // AreaParentId is the area's own id followed by a comma, and AreaAlias repeats the name.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", distributor, tag + " Distributor", area);
        Sql("INSERT INTO PItem (ItemId, Item, BrandId, Brand, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", item, tag + " Soap", brand, tag + " Brand");
        // Bought 100 on June 1st; sold 50 on June 10th and 20 on June 25th (the last ten days to June 30th); 500 in July.
        Sql("INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity) VALUES (@p0, '2024-06-01', @p1, 100)", distributor, item);
        foreach (var (date, qty) in new[] { ("2024-06-10", 50), ("2024-06-25", 20), ("2024-07-02", 500) })
            Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity) VALUES (@p0, 'P286B', @p1, @p2, @p3)", distributor, DateTime.Parse(date), item, qty);
        // Maps the admin to the new area, which the test expects to bring the distributor into the
        // list; the finally removes this mapping.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4674.000", "PackwiseSalesPlanning.aspx");
            Assert.Contains($"<option value=\"{distributor}\">{tag} Distributor</option>", browser.Html);
            Assert.Contains($"<option value=\"{brand}\">{tag} Brand</option>", browser.Html);
            // txtNoOfDays is left blank to hit its validation before any planning.
            var page = await browser.Post("btnGenerate", ("lblToDt", "30-Jun-2024"), ("txtNoOfDays", ""), ("txtStockNorms", "30"), ("txtAreaName", tag + " Area"), ("txtAreaID", area));
            Assert.Contains("Number of Days Can Not be Blank", page);

            page = await browser.Post("btnGenerate", ("lblToDt", "30-Jun-2024"), ("txtNoOfDays", "10"), ("txtStockNorms", "30"), ("txtAreaName", tag + " Area"), ("txtAreaID", area),
                ("ddlDistributor", distributor), ("ddlBrand", brand));
            // Sold 20 in the ten days: 2 a day; the norm asks for 30 days of it, 60, against a stock of 30: plan 30.
            Assert.Matches(Cells(tag + " Brand", "&nbsp;", "&nbsp;", "20.00", "2.00", "30.00", "60.00", "30.00"), page);
            // The stock of 30 is 100 bought less 50 and 20 sold, and the 500 sold in July must not
            // count; the item row repeats the brand row's figures with the item name and 100 in
            // its third cell.
            Assert.Matches(Cells(tag + " Brand", tag + " Soap", "100", "20.00", "2.00", "30.00", "60.00", "30.00"), page);

            // The export posts every field again and reads the downloaded file; 60.00 is the norm
            // quantity worked out above.
            var file = Browser.FileText(await browser.PostForPopupFile("btnExportExcel", ("lblToDt", "30-Jun-2024"), ("txtNoOfDays", "10"), ("txtStockNorms", "30"),
                ("txtAreaName", tag + " Area"), ("txtAreaID", area), ("ddlDistributor", distributor), ("ddlBrand", brand)));
            Assert.Contains("Packwise Sales Planning", file);
            Assert.Contains(tag + " Brand", file);
            Assert.Contains("60.00", file);
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }
}
