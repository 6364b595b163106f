/*
 * Drives the import and report screens of Part 321 through a logged-in Browser and checks the
 * tables and pages they produce. The import tests download a sheet or template built from seeded
 * rows and edit it the way a user would: the xlsx worksheet XML, or CSV fields. They then upload
 * it and read back the rows the import wrote. The report tests seed purchases, sales and rates
 * whose totals are known and compare the figures shown. Each finally block deletes child rows
 * before the rows they refer to.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 321, the order sheets and reports: Order Received Excel (Imports 5080: a distributor's sheet of its linked items
// made, the cartons filled in and imported as the order received and placed), Distributor Product Contribution Excel
// (Imports 5076: the chosen distributors' template of their brands and item sizes, prDistributorProductContributionExcel
// written from it, filled in and imported), Inventory Per State by Code (Reports 5078: the stock of each item code
// in each state, prJALTELIOInventoryStateCode written from it), Distributor Party Octroi Reimbursement Summary (Reports
// 5072: prDistPartyOctroiReimbSummary written from it, as 286's prDistOctroiReimbSummary with the party), on rows the
// tests make.
public class Part321cTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Zero-pads a random number to a 15-character id, e.g. "000000001234567".
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The tag's seven random digits keep each run's names apart.
    /// </summary>
    static string Tag(string part) => part + Random.Shared.Next(1000000, 9999999);

    [Fact]
    public async Task OrderReceivedExcelImportsTheCartonsFilledIn()
    {
        string tag = Tag("321O"), name = tag + " Dist", dist = Id15(), area = Id15(), user = Id15(), dm = Id15(), distillery = Id15(), item = Id15();
        // The area is its own parent and is mapped to user '000000000000001', and the distributor
        // sits in it. A type 3 user named like the distributor is tied to DistributorMaster row
        // dm. ItemLink gives the item the code "R" plus the tag for this distributor.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p2, @p3, @p0, 1);" +
            " INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p4, @p3, 3, 1); INSERT INTO DistributorMaster (Id, UserId) VALUES (@p5, @p4);" +
            " INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p6, '000000000000001');" +
            " INSERT INTO ItemMaster (Id, Name, Alias, DisplayOrder) VALUES (@p7, @p8, @p9, 1); INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p2, @p9, @p8, @p7)",
            area, tag + " Area", dist, name, user, dm, distillery, item, tag + " Rum", "R" + tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "5080.000", "OrderRecieveExcel.aspx");
            // Creating the sheet with "--Select--" as the distributor must give the prompt.
            Assert.Contains("Select Distributor", await browser.Post("btnCreateExcel", ("ddlStockSales", "--Select--")));
            // The txtToDate attributes may come in either order, so the pattern has two
            // alternatives; only one group matches, and joining both gives the date.
            var date = Regex.Match(browser.Html, "name=\"txtToDate\"[^>]*value=\"([^\"]+)\"|value=\"([^\"]+)\"[^>]*name=\"txtToDate\"");
            var day = date.Groups[1].Value + date.Groups[2].Value;
            // An xlsx is a zip archive, so the download is copied into a MemoryStream that
            // ZipArchive can rewrite.
            var sheet = new MemoryStream();
            sheet.Write(await browser.PostForFile("btnCreateExcel", ("ddlStockSales", dist)));
            // With leaveOpen true, disposing the archive writes the edits back into sheet without
            // closing it, so sheet.ToArray() below gives the edited workbook.
            using (var zip = new ZipArchive(sheet, ZipArchiveMode.Update, true))
            {
                var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
                string xml;
                using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
                // This runs before the archive is disposed, so it reads the sheet as generated,
                // which must list the item's code.
                Assert.Contains("R" + tag, Browser.SheetText(sheet.ToArray()));
                // Cell C6 becomes the value 7 whether it was written self-closing or with content.
                xml = Regex.Replace(xml, "<c r=\"C6\"[^>]*?(/>|>.*?</c>)", "<c r=\"C6\"><v>7</v></c>");
                // D6 becomes a formula on C6 with 7 as its cached value, so a reader that takes
                // cached values also sees 7.
                xml = Regex.Replace(xml, "<c r=\"D6\"[^>]*?(/>|>.*?</c>)", "<c r=\"D6\"><f>C6</f><v>7</v></c>");
                // Deleting the entry and creating a new one replaces its content outright, so none
                // of the old XML can remain past the end of the new text.
                entry.Delete();
                using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
                writer.Write(xml);
            }
            // A file named for no distributor is refused, and says so.
            var page = await browser.PostFiles("btnImport", ("FileUpload1", "Nobody" + tag + "_OrderReceived-" + day + ".xls", sheet.ToArray()));
            // The refused file must give this message and no success message.
            Assert.Contains("Excel Sheet Does Not Contain Data", page);
            Assert.DoesNotContain("Import Successful", page);
            // Spaces become underscores, e.g. "321O4821937 Dist" gives
            // "321O4821937_Dist_OrderReceived-" plus the day and ".xls", the name the import ties
            // to this distributor.
            page = await browser.PostFiles("btnImport", ("FileUpload1", name.Replace(' ', '_') + "_OrderReceived-" + day + ".xls", sheet.ToArray()));
            Assert.Contains("Import Successful", page);
            // The order is found through dm, the DistributorMaster id, not the PDistributor id.
            var order = Sql("SELECT Id FROM OrderReceivedMaster WHERE DistributorId = @p0", dm);
            // The 7 cartons must appear in the received details.
            Assert.Equal(7m, Convert.ToDecimal(Sql("SELECT Qty FROM OrderReceivedDetails WHERE OrderId = @p0 AND ItemId = @p1", order, item)));
            // The 7 cartons must also appear in the placed order linked to this order by
            // OrderReceivedId.
            Assert.Equal(7m, Convert.ToDecimal(Sql("SELECT d.Qty FROM OrderPlacedDetails d JOIN OrderPlacedMaster m ON m.Id = d.OrderId WHERE m.OrderReceivedId = @p0 AND d.ItemId = @p1", order, item)));
        }
        finally
        {
            // Deletes details, then masters, then the link, item, distillery, distributor, user,
            // area mapping and area, so no row is removed while another still refers to it.
            Sql("DELETE FROM OrderPlacedDetails WHERE ItemId = @p0; DELETE FROM OrderReceivedDetails WHERE ItemId = @p0;" +
                " DELETE FROM OrderPlacedMaster WHERE OrderReceivedId IN (SELECT Id FROM OrderReceivedMaster WHERE DistributorId = @p1); DELETE FROM OrderReceivedMaster WHERE DistributorId = @p1;" +
                " DELETE FROM ItemLink WHERE DistributorId = @p2; DELETE FROM ItemMaster WHERE Id = @p0; DELETE FROM DistilleryMaster WHERE Id = @p3; DELETE FROM DistributorMaster WHERE Id = @p1;" +
                " DELETE FROM UserMaster WHERE Id = @p4; DELETE FROM PDistributor WHERE DistributorId = @p2; DELETE FROM UserAreaMapping WHERE UserAreaId = @p5; DELETE FROM AreaParentList WHERE AreaId = @p5",
                item, dm, dist, distillery, user, area);
        }
    }

    [Fact]
    public async Task DistributorProductContributionExcelImportsTheSharesFilledIn()
    {
        string tag = Tag("321D"), dist = Id15(), brand = Id15(), item = Id15(), other = Id15();
        // Two items of one brand, sizes 750 and 375, are linked to the distributor under codes A
        // and B.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1);" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand, ItemSize) VALUES (@p2, @p3, @p4, @p5, @p6), (@p7, @p8, @p4, @p5, @p9);" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'A', 'A', @p2), (@p0, 'B', 'B', @p7)",
            dist, tag + " Stockist", item, tag + " Rum 750", brand, tag + " Rum", tag + " 750", other, tag + " Rum 375", tag + " 375");
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "5076.000", "DistributorProductContributionExcel.aspx");
            // Finds the distributor's checkbox by a label starting with the tag; group 1 is its
            // name, such as chkListDistributor$3, and group 2 its value, and posting that pair
            // ticks it.
            var box = Regex.Match(browser.Html, "name=\"(chkListDistributor\\$\\d+)\" value=\"(\\d+)\" /><label[^>]*>" + tag).Groups;
            var csv = Encoding.UTF8.GetString(await browser.PostForFile("btnCreateExcel", (box[1].Value, box[2].Value), ("ddlFinacialYear", "2025-2026"), ("ddlMonthName", "5"))).Replace("\r", "").Split('\n');
            // The template must hold the line ",FYEAR,,2025-2026" exactly.
            Assert.Contains(",FYEAR,,2025-2026", csv);
            var header = csv.First(l => l.StartsWith("DISTRIBUTORID,")).Split(',');
            var row = csv.First(l => l.StartsWith(dist + ",")).Split(',');
            // Index 3 of the distributor's row holds the brand name.
            Assert.Equal(tag + " Rum", row[3]);
            // Field 4 becomes 60, which the import stores as BRANDRATE.
            row[4] = "60";
            // The column headed with the 750 size becomes 40, stored as ITEMRATE; the 375 column
            // is left as generated.
            row[Array.IndexOf(header, tag + " 750")] = "40";
            var filled = csv.Select(l => l.StartsWith(dist + ",") ? string.Join(",", row) : l);
            await browser.PostFiles("btnImportExcel", ("FileUpload1", "dpc" + tag + ".csv", Encoding.UTF8.GetBytes(string.Join("\r\n", filled))));
            // Month 5 of 2025-2026 must be stored as YEAR 2025 and MONTH 5, with rates 60 and 40
            // and STATUS "P"; the casts turn the row into one string to compare.
            Assert.Equal("2025|5|60|40|P", Sql("SELECT CAST(YEAR AS varchar(4)) + '|' + CAST(MONTH AS varchar(2)) + '|' + CAST(CAST(BRANDRATE AS int) AS varchar(5)) + '|' + CAST(CAST(ITEMRATE AS int) AS varchar(5)) + '|' + STATUS" +
                " FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @p0 AND ITEMID = @p1 AND FINANCIALYEAR = '2025-2026'", dist, item));
            // The 375 item, whose cell was not filled, must get no row at all.
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @p0 AND ITEMID = @p1", dist, other)));
        }
        finally
        {
            Sql("DELETE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @p0; DELETE FROM ItemLink WHERE DistributorId = @p0; DELETE FROM PItem WHERE ItemId IN (@p1, @p2); DELETE FROM PDistributor WHERE DistributorId = @p0",
                dist, item, other);
        }
    }

    [Fact]
    public async Task InventoryPerStateByCodeShowsTheStockOfTheItemInTheState()
    {
        string tag = Tag("321I"), dist = Id15(), area = Id15(), item = Id15(), division = Id15();
        // Purchases of 90 plus 10 free twenty days back, and sales of 55 plus 5 free five days
        // back, leave 100 - 60 = 40 in stock as of today.
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, State) VALUES (@p1, @p2, @p0, @p3);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p1, @p4, 1);" +
            " INSERT INTO PItem (ItemId, Item, ERPCode, DivisionId, Division) VALUES (@p5, @p6, @p7, @p4, @p8);" +
            " INSERT INTO Purchases (DistributorId, VoucherDate, ItemId, PurchaseQuantity, FreeQuantity) VALUES (@p1, DATEADD(day, -20, GETDATE()), @p5, 90, 10);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p1, DATEADD(day, -5, GETDATE()), @p5, 55, 5)",
            area, dist, tag + " Dist", tag + " Goa", division, item, tag + " Gin", "C" + tag, tag + " Seg");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "5078.000", "JALTELIOInventoryStateCode.aspx");
            // The distributor must be listed with its padded 15-character id as the option value.
            Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
            // Today is posted in the dd-MMM-yyyy form the date box takes.
            var page = await browser.Post("btnGo", ("ddlDistributor", dist), ("ddlDivision", division), ("txtDate", DateTime.Today.ToString("dd-MMM-yyyy")));
            // The state given to the distributor must show as a cell.
            Assert.Contains("> " + tag + " Goa</td>", page);
            // From the item code on, every tag becomes "|".
            var row = Regex.Replace(page.Substring(page.IndexOf("C" + tag)), "<[^>]*>", "|");
            // The code, the item name and 40 (or 40.00) must then sit in consecutive cells with
            // only tags and spaces between.
            Assert.Matches("^C" + tag + "\\|+ *" + tag + " Gin *\\|+ *40(\\.00)? *\\|", row);
        }
        finally
        {
            // Deletes sales and purchases before the item and distributor, and the area mapping
            // before the area.
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM Purchases WHERE DistributorId = @p0; DELETE FROM PItem WHERE ItemId = @p1;" +
                " DELETE FROM DistributorDivisionVerification WHERE DistributorId = @p0; DELETE FROM PDistributor WHERE DistributorId = @p0;" +
                " DELETE FROM UserAreaMapping WHERE UserAreaId = @p2; DELETE FROM AreaParentList WHERE AreaId = @p2", dist, item, area);
        }
    }

    [Fact]
    public async Task DistributorPartyOctroiSummaryReimbursesTheZonesRateOnThePartysSales()
    {
        string tag = Tag("321Z"), area = Id15(), dist = Id15(), cust = Id15(), item = Id15(), brand = Id15(), zone = Id15();
        // The party sits in a zone whose rate is 4. It bought 10 at 50 in March and 99 in April.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p1, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p2, @p3, @p0, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, OctroiZoneId, OctroiZone) VALUES (@p4, @p5, @p0, @p6, @p7);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, UserId) VALUES (@p4, '000000000000001');" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@p8, @p9, @p10, @p11); INSERT INTO OctroiZoneRate (OctroiZoneId, Rate) VALUES (@p6, 4);" +
            " INSERT INTO Sales (DistributorId, CustomerId, ItemId, VoucherDate, SaleQuantity, PriceToStockiest) VALUES (@p2, @p4, @p8, '2026-03-10', 10, 50), (@p2, @p4, @p8, '2026-04-10', 99, 50)",
            area, tag + " Area", dist, tag + " Dist", cust, tag + " Shop", zone, tag + " Zone", item, tag + " Item", brand, tag + " Brand");
        try
        {
            using var browser = await Browser.AdminOnScreen("35.000", "5072.000", "DistPartyOctroiReimbSummary.aspx");
            Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
            var page = await browser.Post("btnGenerate", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026"));
            // March's 10 at 50 is 500, and 4 % of it is reimbursed; April's sale is out of the dates.
            var row = Regex.Match(page, "<tr[^>]*>(?:(?!</tr>).)*" + tag + " Dist(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            // Each cell is trimmed and a trailing ".0…" is removed, so "500.00" compares as "500";
            // 10 × 50 = 500, and 4 % of 500 is 20.
            var cells = Regex.Matches(row, "<td[^>]*>\\s*([^<]*?)\\s*</td>").Select(c => Regex.Replace(c.Groups[1].Value, "\\.0+$", ""));
            Assert.Equal(new[] { tag + " Dist", tag + " Shop", tag + " Brand", tag + " Zone", "10", "500", "4", "20" }, cells);
            // The Excel export, read as text, must carry the party's name as a cell.
            Assert.Contains(">" + tag + " Shop<", Encoding.UTF8.GetString(await browser.PostForFile("btnExcel", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "01-Mar-2026"), ("txtToDate", "31-Mar-2026"))));
            // A from date that is no day fails the report: the summary of the last run is not left standing as if it were this one's.
            Assert.DoesNotContain(tag + " Shop", await browser.Post("btnGenerate", ("cmbDistributor", dist), ("cmbBrand", brand), ("cmbOZ", zone), ("txtFromDate", "31-Feb-2026"), ("txtToDate", "31-Mar-2026")));
        }
        finally
        {
            // Deletes sales and the zone rate first, and the area last.
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM OctroiZoneRate WHERE OctroiZoneId = @p1; DELETE FROM PItem WHERE ItemId = @p2; DELETE FROM CustomerDivisionSalesman WHERE CustomerId = @p3;" +
                " DELETE FROM PCustomer WHERE CustomerId = @p3; DELETE FROM PDistributor WHERE DistributorId = @p0; DELETE FROM UserAreaMapping WHERE UserAreaId = @p4; DELETE FROM AreaParentList WHERE AreaId = @p4",
                dist, zone, item, cust, area);
        }
    }
}
