/*
 * These xUnit tests cover the claim type master, adding a holiday, the SRSS stock report, editing
 * an order placement, and the distributor day-wise difference popup, each through a logged-in
 * `Browser`. Every test writes its own rows with `Db.Positional`, whose `@p0`, `@p1`… take the
 * extra arguments in order. The difference tests also write a sale file into the site's
 * `WholeFileBackup` folder. Each test drives the screen's postbacks, then checks the HTML, the
 * exported files or the saved rows. Area mappings, planted files and holidays are removed
 * afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 317's screens: Claim Type (Masters 4970, the CLAIMTYPE rows of SubGroupMaster), Add Holiday (Masters 4973,
// HolidayDetails.aspx?id=), SRSS Report (Reports 4977, prSRSSReport), EditOrderPlaced (the placement's edit popup that
// 302's OrderPlaced opens, EditOrderPlaced.aspx?ORDERID=) and DistributorDayWiseDBDifference (the day-wise difference
// popup that 312's Distributor Database Compare Report opens).
public class Part317Tests
{
    const string Admin = "000000000000001";

    /// <summary>
    /// Draws a random number of at least 1000000 and left-pads it to 15 characters, so 1234567
    /// becomes "000000001234567".
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task ClaimTypeFindsTheTypeOpensItAndExportsIt()
    {
        string tag = "317C" + Random.Shared.Next(1000000, 9999999), id = Id15();
        // Both rows share the alias, but only the first is in the `CLAIMTYPE` group, so a search
        // by alias must filter by group to return one.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'CLAIMTYPE', @p1, @p2), (@p3, 'OUTLETTYPE', @p4, @p2)",
            id, tag + " Damage", tag + "D", Id15(), tag + " Bar");
        using var browser = await Browser.AdminOnScreen("10.000", "4970.000", "ClaimType.aspx");
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", tag + "D"));
        Assert.Contains(">" + tag + " Damage</a>", page);
        Assert.DoesNotContain(tag + " Bar", page);
        // The export reply opens the written file with `window.open`; the regex takes the path
        // containing `ClaimTypeMaster`, which is then downloaded.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*ClaimTypeMaster[^']*)'").Groups[1].Value;
        Assert.Contains(tag + " Damage", Browser.FileText(await browser.Download(file)));
        // The type's name link is a `__doPostBack` call whose target is captured from the
        // HTML-encoded quotes, then posted as the event target.
        var link = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
        // Opening the row must lead to the edit page for the `CLAIMTYPE` group with this row's id.
        Assert.Contains("AddNew.aspx?Group=CLAIMTYPE&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
    }

    [Fact]
    public async Task AddHolidayAddsTodayWithItsRemarks()
    {
        string tag = "317 Holiday " + Random.Shared.Next(1000000, 9999999);
        using var browser = await Browser.AdminOnScreen("10.000", "4973.000", "HolidayDetails.aspx?id=");
        // Only the remarks are posted, so the saved date is the default the page fills in, checked
        // as today.
        var page = await browser.Post("btnUpdate", ("txtRemarks", tag));
        Assert.Contains("self.window.close()", page);
        Assert.Equal(DateTime.Today, Convert.ToDateTime(Sql("SELECT Date FROM HolidayMaster WHERE Remarks = @p0", tag)));
        Sql("DELETE FROM HolidayMaster WHERE Remarks = @p0", tag);
    }

    [Fact]
    public async Task AddHolidayRefusesRemarksOfMoreThanAHundredCharacters()
    {
        // The 9-character prefix plus 100 x's makes 109 characters, over the 100 allowed.
        string tag = "317 Long " + new string('x', 100);
        using var browser = await Browser.AdminOnScreen("10.000", "4973.000", "HolidayDetails.aspx?id=");
        Assert.Contains("Remarks not more than 100 characters.", await browser.Post("btnUpdate", ("txtRemarks", tag)));
        // No `HolidayMaster` row holds those remarks, so nothing was saved after the refusal.
        Assert.Null(Sql("SELECT Date FROM HolidayMaster WHERE Remarks = @p0", tag));
    }

    [Fact]
    public async Task SrssReportShowsEachItemsStockReceiptsAndSalesAndExportsThem()
    {
        // The mapping gives the admin the area, and the area's active distributor appears in the
        // report's list.
        string area = Id15(), dist = Id15(), item = Id15(), tag = "317S" + Random.Shared.Next(1000000, 9999999);
        // 50 bought and 20 sold before the last month, 30 bought and 12 sold within it.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p1, @p1, @p1);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p2, @p3, @p1, 1); INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p4, @p5, 6)",
            Admin, area, dist, tag + " Dealer", item, tag + " Rum");
        Sql("INSERT INTO Purchases (DistributorId, ItemId, VoucherDate, PurchaseQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, 50, 0), (@p0, @p1, @p3, 30, 0);" +
            " INSERT INTO Sales (DistributorId, ItemId, VoucherDate, SaleQuantity, FreeQuantity) VALUES (@p0, @p1, @p2, 20, 0), (@p0, @p1, @p3, 10, 2)",
            dist, item, DateTime.Today.AddMonths(-3), DateTime.Today.AddDays(-3));
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4977.000", "SRSSReport.aspx");
            Assert.Contains($"<option value=\"{dist}\">{tag} Dealer</option>", browser.Html);
            // `ddlUOM` 0 and one month are posted alongside the distributor.
            var page = await browser.Post("btSearch", ("ddlDistributor", dist), ("ddlUOM", "0"), ("txtNMonths", "1"));
            // Each tag becomes a bar, and runs of bars and whitespace collapse into one, turning
            // the table into a bar-separated string of cell texts.
            var cells = Regex.Replace(Regex.Replace(page, "<[^>]*>", "|"), "(\\|\\s*)+", "|");
            // Opening 30, receipts 30, sales 12, closing 48, average 12 a month, 4 months of stock, nothing to order.
            Assert.Contains($"|{tag} Dealer|{tag} Rum|30.00|30.00|12.00|48.00|12.00|4.00|0.00|", cells);
            Assert.Contains("|Opening Stock |", cells);
            var csv = await browser.PostForPopupFile("btnExcel", ("cmbFormat", "CSV"));
            // The CSV export quotes each value and must hold the same opening, receipt, sale and
            // closing figures as the page.
            Assert.Contains($"\"{tag} Dealer\",\"{tag} Rum\",\"30.00\",\"30.00\",\"12.00\",\"48.00\"", Encoding.UTF8.GetString(csv));
        }
        finally
        {
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }

    [Fact]
    public async Task SrssReportAsksForAWholeNumberOfMonths()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4977.000", "SRSSReport.aspx");
        // A word instead of a number is refused with the page's whole-number message.
        Assert.Contains("Please enter Number Of days(Whole Number).", await browser.Post("btSearch", ("txtNMonths", "three")));
    }

    [Fact]
    public async Task EditOrderPlacedSavesThePlacedCasesDateAndRemarksAgain()
    {
        string distillery = Id15(), distilleryUser = Id15(), item = Id15(), order = Id15(), placement = Id15();
        // The last seven characters of the order id make the tag, so item and remark names stay
        // unique for each run.
        var tag = "317 " + order.Substring(8);
        Sql("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@p0, @p1, 1); INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p2, @p0);" +
            " INSERT INTO ItemMaster (Id, Name) VALUES (@p3, @p4); INSERT INTO OrderReceivedMaster (Id, IndentDate) VALUES (@p5, @p6);" +
            " INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p5, @p3, 100)",
            distilleryUser, tag + " Distillery", distillery, item, tag + " Item", order, DateTime.Today);
        // The placement starts with 30 of the 100 ordered cases and a fixed date, so the later
        // checks see every edited value change.
        Sql("INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date, Remarks) VALUES (@p0, @p1, @p2, '2034-05-04', @p3);" +
            " INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p4, 30)", placement, order, distillery, tag, item);
        // Opened as 302's Order Placed opens it: the order's link in its list, with the order's id only.
        using var browser = await Browser.AdminOnScreen("45.000", "4823.000", "OrderPlaced.aspx");
        await browser.Post("btnSearch", ("ddlDistillery", distillery));
        // The placement id is the link text in the list; the postback target before it opens the
        // edit popup.
        var link = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + placement).Groups[1].Value;
        var popup = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)), "location.href='([^']*)'").Groups[1].Value;
        Assert.Equal("EditOrderPlaced.aspx?ORDERID=" + placement, popup);
        var page = await browser.Open(popup);
        // The tempered pattern stops at the first closing row tag, so only the item's own row is
        // captured, even across lines.
        var row = Regex.Match(page, "<tr>(?:(?!</tr>).)*" + tag + " Item(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
        Assert.Matches("value=\"30(\\.0+)?\"", row);
        // The placed-cases box name is read from the row because its generated prefix is not
        // fixed.
        var box = Regex.Match(row, "name=\"([^\"]*txtPlacedCase)\"").Groups[1].Value;
        Assert.Contains("window.close()", await browser.Post("btnSave", (box, "45"), ("txtDate", "06-May-2034"), ("txtRemark", tag + " again")));
        // The quantity is compared as a double because the column may come back as a decimal type.
        Assert.Equal(45, Convert.ToDouble(Sql("SELECT Qty FROM OrderPlacedDetails WHERE OrderId = @p0 AND ItemId = @p1", placement, item)));
        Assert.Equal(tag + " again", Sql("SELECT Remarks FROM OrderPlacedMaster WHERE Id = @p0", placement));
        Assert.Equal(new DateTime(2034, 5, 6), Convert.ToDateTime(Sql("SELECT Date FROM OrderPlacedMaster WHERE Id = @p0", placement)));
    }

    [Fact]
    public async Task EditOrderPlacedKeepsEveryLineOfAnOrderLongerThanAPageWhenAnItemIsAdded()
    {
        string order = Id15(), placement = Id15(), added = Id15(), size = Id15();
        var tag = "317L " + order.Substring(8);
        // One line more than a page of the user's RowCount (Settings' ROWCOUNT, 20), each placed 4 cases.
        for (int i = 0; i < 21; i++)
            Sql("INSERT INTO ItemMaster (Id, Name) VALUES (@p0, @p1); INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p2, @p0, 10);" +
                " INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p3, @p0, 4)", Id15(), tag + " Item " + i, order, placement);
        // The added item is given an `ITEMSIZE` detail, which lets it be picked in the popup's
        // item list.
        Sql("INSERT INTO OrderReceivedMaster (Id, IndentDate) VALUES (@p0, @p1); INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, Date, Remarks) VALUES (@p2, @p0, '2034-05-04', @p3);" +
            " INSERT INTO ItemMaster (Id, Name) VALUES (@p4, @p5); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p6, 'ITEMSIZE', '750 ml');" +
            " INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@p4, 'ITEMSIZE', @p6)", order, DateTime.Today, placement, tag, added, tag + " Added", size);
        using var browser = await Browser.AdminOnScreen("45.000", "4823.000", "OrderPlaced.aspx");
        await browser.Open("EditOrderPlaced.aspx?ORDERID=" + placement);
        // One item of 6 cases is added before saving, which rebuilds the grid that spans more than
        // one page.
        await browser.Post("btnAdd", ("ddlItem", added), ("txtCases", "6"));
        Assert.Contains("window.close()", await browser.Post("btnSave", ("txtDate", "06-May-2034")));
        // 21 existing lines plus the added one make 22, so no line beyond the first page was lost
        // on save.
        Assert.Equal(22, Convert.ToInt32(Sql("SELECT COUNT(*) FROM OrderPlacedDetails WHERE OrderId = @p0", placement)));
        Assert.Equal(6, Convert.ToDouble(Sql("SELECT Qty FROM OrderPlacedDetails WHERE OrderId = @p0 AND ItemId = @p1", placement, added)));
    }

    [Fact]
    public async Task DayWiseDifferenceShowsEachDaysDifferenceAndExportsItsRows()
    {
        string area = Id15(), dealer = Id15(), item = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E" + tag;
        // The distributor's file date format is day, abbreviated month and four-digit year, the
        // form the planted file's dates take.
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p4, @p0); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p1, @p2, @p3, @p0, 1);" +
            " INSERT INTO DistributorFileTypeSettings (DistributorId, DateFormat) VALUES (@p1, 'dd/MMM/yyyy'); INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p5, @p5, 1)",
            area, dealer, "317 Dealer " + tag, erp, Admin, item);
        // The file: V1 and V6 on the 5th, V2 on the 6th, V3 and V4 on the 7th. The database: V1 as the file has it, V2 with
        // another quantity and V5 on the 6th, and V3 (unlinked) as the file has it: the 5th one less, the 6th one more
        // and the 7th one less in the database than in the file.
        Sql("INSERT INTO Sales (DistributorId, ItemId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, PriceToStockiest)" +
            " VALUES (@p0, @p1, 'V1', '2032-01-05', 'VEN', 'P1', 10, 0, 'C1', '2032-01-05', 12.5), (@p0, @p1, 'V2', '2032-01-06', 'VEN', 'P1', 7, 0, 'C2', '2032-01-06', 12.5)," +
            " (@p0, @p1, 'V5', '2032-01-06', 'VEN', 'P1', 1, 0, 'C5', '2032-01-06', 12.5);" +
            " INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, Packing, PRST)" +
            " VALUES (@p0, 'V3', '2032-01-07', 'VEN', 'P2', 2, 0, 'C3', '2032-01-07', 1, 12.5)", dealer, item);
        // The comparison reads the file the site keeps for this ERP code and sale type, named from
        // the "SND" prefix, the code and the type.
        string file = Path.Combine(Browser.SiteFolder(), "WholeFileBackup", "SND_" + erp + "_SALE.txt");
        // Each line holds voucher, date, customer, item, quantity, free quantity, challan and
        // challan date, then two more fields, all quoted.
        File.WriteAllText(file, "\"V1\",\"05/Jan/2032\",\"VEN\",\"P1\",\"10\",\"0\",\"C1\",\"05/Jan/2032\",\"1\",\"12.5\"\n" +
            "\"V6\",\"05/Jan/2032\",\"VEN\",\"P1\",\"3\",\"0\",\"C6\",\"05/Jan/2032\",\"1\",\"12.5\"\n" +
            "\"V2\",\"06/Jan/2032\",\"VEN\",\"P1\",\"5\",\"0\",\"C2\",\"06/Jan/2032\",\"1\",\"12.5\"\n" +
            "\"V3\",\"07/Jan/2032\",\"VEN\",\"P2\",\"2\",\"0\",\"C3\",\"07/Jan/2032\",\"1\",\"12.5\"\n" +
            "\"V4\",\"07/Jan/2032\",\"VEN\",\"P2\",\"4\",\"0\",\"C4\",\"07/Jan/2032\",\"1\",\"12.5\"\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4731.000", "DistributorDatabaseCompareReport.aspx");
            var page = await browser.PostSelected("btnGenerate", "lstDistributor", erp);
            // The generated difference row carries an id starting with the ERP code, which is
            // posted back to open the day-wise popup.
            var id = Regex.Match(page, "id='(" + erp + "_[^']*)'").Groups[1].Value;
            page = await browser.Post("downloadExcel", ("differenceDataId", id));
            var popup = Regex.Match(page, "popup\\('([^']*)'\\)").Groups[1].Value.Replace("\\u0026", "&");
            Assert.Equal("DistributorDayWiseDBDifference.aspx?FWHCFileType=SALE&ERPCode=" + erp, popup);
            page = await browser.Open(popup);
            Assert.Contains(">Distributor :</span>", page);
            Assert.Contains("value=\"317 Dealer " + tag + "\"", page);
            var rows = Regex.Replace(Regex.Replace(page, "<[^>]*>", "|"), "(\\|\\s*)+", "|");
            // 5th: one database row against the file's two gives −1; 6th: two against one gives
            // +1; 7th: one against two gives −1.
            Assert.Contains("|05/Jan/2032|-1|06/Jan/2032|1|07/Jan/2032|-1|", rows);
            // Asking for the 7th's rows exports V4, present only in the file, as missing in the
            // database, while V3, matched by an unlinked sale, is left out.
            var xls = Browser.FileText(await browser.PostForPopupFile("btnDownloadDifferential", ("daywiseDifferenceDataId", "07/Jan/2032")));
            Assert.Contains("V4", xls);
            Assert.Contains("Data missing in Database", xls);
            Assert.DoesNotContain("V3", xls);
        }
        finally
        {
            // The planted file is deleted, so other runs do not compare against it.
            File.Delete(file);
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }

    [Fact]
    public async Task DayWiseDifferenceReadsAQuotedFieldWithACommaAsOneField()
    {
        string area = Id15(), dealer = Id15(), item = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), erp = "E" + tag;
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p4, @p0); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@p1, @p2, @p3, @p0, 1);" +
            " INSERT INTO DistributorFileTypeSettings (DistributorId, DateFormat) VALUES (@p1, 'dd/MMM/yyyy'); INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p5, @p5, 1)",
            area, dealer, "317 Dealer " + tag, erp, Admin, item);
        Sql("INSERT INTO Sales (DistributorId, ItemId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, PriceToStockiest)" +
            " VALUES (@p0, @p1, 'V1', '2032-01-05', 'VEN', 'P1', 10, 0, 'C1', '2032-01-05', 12.5)", dealer, item);
        // V8's customer is "VEN, North": one field, so the file holds one row more than the database on the 5th.
        string file = Path.Combine(Browser.SiteFolder(), "WholeFileBackup", "SND_" + erp + "_SALE.txt");
        File.WriteAllText(file, "\"V1\",\"05/Jan/2032\",\"VEN\",\"P1\",\"10\",\"0\",\"C1\",\"05/Jan/2032\",\"1\",\"12.5\"\n" +
            "\"V8\",\"05/Jan/2032\",\"VEN, North\",\"P1\",\"3\",\"0\",\"C8\",\"05/Jan/2032\",\"1\",\"12.5\"\n");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "4731.000", "DistributorDatabaseCompareReport.aspx");
            var page = await browser.PostSelected("btnGenerate", "lstDistributor", erp);
            await browser.Post("downloadExcel", ("differenceDataId", Regex.Match(page, "id='(" + erp + "_[^']*)'").Groups[1].Value));
            page = await browser.Open("DistributorDayWiseDBDifference.aspx?FWHCFileType=SALE&ERPCode=" + erp);
            var rows = Regex.Replace(Regex.Replace(page, "<[^>]*>", "|"), "(\\|\\s*)+", "|");
            // One database row against two file rows on the 5th gives −1; a comma split inside the
            // quotes would not count the line as one row.
            Assert.Contains("|05/Jan/2032|-1|", rows);
        }
        finally
        {
            File.Delete(file);
            Sql("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area);
        }
    }
}
