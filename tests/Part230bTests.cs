using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 230, second half: Order Dispatch Excel (Imports, 4200), QPNM (Reports, 4201), Template Master (Administration,
// 4202) and Supplier Type (Masters, 4203), each opened from the menu. No page in the build makes the orders, templates
// or supplier types these screens read: the tests write their own to the database stand-in.
public class Part230bTests
{
    const string Admin = "000000000000001";

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A day of its own (far ahead, so that no other test's orders fall in its month).
    static DateTime Day() => new DateTime(Random.Shared.Next(2300, 9000), Random.Shared.Next(1, 13), Random.Shared.Next(2, 28));

    // A distributor in an area of the admin's, an item, and an order of the distributor's for 12 of the item, placed
    // with a distillery for 10 on the day.
    static (string Dist, string Item, string Placed) Order(string name, string item, DateTime day)
    {
        string dist = Id15(), area = Id15(), received = Id15(), placed = Id15(), distillery = Id15();
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p2, @p3, @p0);" +
            " INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p2, @p3, @p2, 3, 1);" +
            " INSERT INTO DistributorMaster (Id, UserId) VALUES (@p2, @p2);" +
            " INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p4, @p4, @p4, 4, 1);" +
            " INSERT INTO DistilleryMaster (Id, UserId) VALUES (@p4, @p4)",
            area, Admin, dist, name, distillery);
        Sql("INSERT INTO ItemMaster (Id, Name, DisplayOrder, Alias) VALUES (@p0, @p1, 1, @p2);" +
            " INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate) VALUES (@p3, @p4, @p5);" +
            " INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p3, @p0, 12);" +
            " INSERT INTO OrderPlacedMaster (Id, OrderReceivedId, DistilleryId, Date) VALUES (@p6, @p3, @p7, @p5);" +
            " INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p6, @p0, 10)",
            item, name + " Rum", "A" + item.Substring(8), received, dist, day, placed, distillery);
        return (dist, item, placed);
    }

    // The workbook with numbers typed into cells, in place of the cells' own values, as a user fills it in.
    static byte[] Typed(byte[] book, params (string Cell, decimal Value)[] cells)
    {
        var stream = new MemoryStream();
        stream.Write(book);
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
            entry.Delete();
            using var w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            foreach (var (cell, value) in cells) xml = Regex.Replace(xml, $"<c r=\"{cell}\"[^>]*?(/>|>.*?</c>)", $"<c r=\"{cell}\"><v>{value.ToString(System.Globalization.CultureInfo.InvariantCulture)}</v></c>");
            w.Write(xml);
        }
        return stream.ToArray();
    }

    // The text of a cell of the workbook's first sheet (a shared string or a value).
    static string Cell(byte[] book, string cell)
    {
        using var zip = new ZipArchive(new MemoryStream(book));
        string Read(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
        var strings = Regex.Matches(Read("xl/sharedStrings.xml"), "<si>.*?<t[^>]*>(.*?)</t>.*?</si>");
        var c = Regex.Match(Read("xl/worksheets/sheet1.xml"), $"<c r=\"{cell}\"([^>]*?)(/>|>.*?<v>(.*?)</v>.*?</c>)");
        return c.Groups[1].Value.Contains("t=\"s\"") ? strings[int.Parse(c.Groups[3].Value)].Groups[1].Value : c.Groups[3].Value;
    }

    // The dispatch workbook as the page hands it out for the distributor's order placed on the day, its dispatch column
    // filled in for the item and imported back: the dispatch is saved against the placed order.
    [Fact]
    public async Task OrderDispatchExcelGivesThePlacedOrdersAndImportsTheDispatch()
    {
        var day = Day();
        string tag = Random.Shared.Next(1000000, 9999999).ToString(), name = "ODE Dist " + tag, date = day.ToString("dd-MMM-yyyy");
        var (dist, item, placed) = Order(name, Id15(), day);
        using var browser = await Screen("30.000", "4200.000", "OrderDispatchExcel.aspx");
        Assert.Contains($"<option value=\"{dist}\">{name}</option>", browser.Html);
        var book = await browser.PostForFile("btnCreateExcel", ("ddlStockSales", dist), ("txtToDate", date), ("rbtlLastOrAll", "0"));
        var sheet = Browser.SheetText(book);
        foreach (var text in new[] { "Distributor : " + name, "Date : " + date, "Id : '" + placed + "'," })
            Assert.Contains(text, sheet);
        // The item's row (6): its code, name, ordered 12, placed 10, and 10 still to dispatch.
        Assert.Equal(new[] { "A" + item.Substring(8), name + " Rum", "12.00", "10.00", "10.00" }, Array.ConvertAll(new[] { "A6", "B6", "C6", "D6", "E6" }, c => Cell(book, c)));
        var page = await browser.PostFiles("btnImport", ("FileUpload1", name.Replace(' ', '_') + "_OrderDispatch-" + date + ".xls", Typed(book, ("F6", 7))));
        Assert.Contains("Import Successful", page);
        var dispatch = (string)Sql("SELECT Id FROM DispatchMaster WHERE DistributorId = @p0 AND OrderPlacedId = @p1 AND Date = @p2", dist, placed, day);
        Assert.NotNull(dispatch);
        Assert.Equal(7m, Sql("SELECT Qty FROM DispatchDetails WHERE OrderId = @p0 AND ItemId = @p1", dispatch, item));
    }

    // The sheet imported again with a part case more (2.5, as the sheet's decimal check lets through): it adds to the
    // dispatch's row of the item, one row, not a second.
    [Fact]
    public async Task OrderDispatchExcelReimportAddsAFractionalQuantityToTheDispatch()
    {
        var day = Day();
        string tag = Random.Shared.Next(1000000, 9999999).ToString(), name = "ODR Dist " + tag, date = day.ToString("dd-MMM-yyyy");
        var (dist, item, placed) = Order(name, Id15(), day);
        using var browser = await Screen("30.000", "4200.000", "OrderDispatchExcel.aspx");
        var book = await browser.PostForFile("btnCreateExcel", ("ddlStockSales", dist), ("txtToDate", date), ("rbtlLastOrAll", "0"));
        string file = name.Replace(' ', '_') + "_OrderDispatch-" + date + ".xls";
        Assert.Contains("Import Successful", await browser.PostFiles("btnImport", ("FileUpload1", file, Typed(book, ("F6", 7)))));
        Assert.Contains("Import Successful", await browser.PostFiles("btnImport", ("FileUpload1", file, Typed(book, ("F6", 2.5m)))));
        var dispatch = (string)Sql("SELECT Id FROM DispatchMaster WHERE DistributorId = @p0 AND OrderPlacedId = @p1", dist, placed);
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM DispatchDetails WHERE OrderId = @p0", dispatch)));
        Assert.Equal(9.5m, Sql("SELECT Qty FROM DispatchDetails WHERE OrderId = @p0 AND ItemId = @p1", dispatch, item));
    }

    [Fact]
    public async Task OrderDispatchExcelAsksForADistributor()
    {
        using var browser = await Screen("30.000", "4200.000", "OrderDispatchExcel.aspx");
        Assert.Contains("Select Distributor", await browser.Post("btnCreateExcel", ("ddlStockSales", "--Select--"), ("rbtlLastOrAll", "0")));
    }

    // Each item's quantities of the month till the day chosen: ordered, placed and dispatched.
    [Fact]
    public async Task QpnmGivesTheMonthsQuantitiesTillTheDay()
    {
        var day = Day();
        string tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (dist, item, placed) = Order("QPNM Dist " + tag, Id15(), day);
        string dispatch = Id15(), later = Id15();
        Sql("INSERT INTO DispatchMaster (Id, OrderPlacedId, DistributorId, Date) VALUES (@p0, @p1, @p2, @p3);" +
            " INSERT INTO DispatchDetails (OrderId, ItemId, Qty) VALUES (@p0, @p4, 4);" +
            " INSERT INTO OrderPlacedMaster (Id, DistilleryId, Date) VALUES (@p5, '', @p6);" +
            " INSERT INTO OrderPlacedDetails (OrderId, ItemId, Qty) VALUES (@p5, @p4, 50)",
            dispatch, placed, dist, day, item, later, day.AddDays(1));
        using var browser = await Screen("35.000", "4201.000", "QPNM.aspx");
        var page = await browser.Post("btnDisplay", ("txtDate", day.ToString("dd-MMM-yyyy")));
        Assert.Matches($"<td>QPNM Dist {tag} Rum</td><td[^>]*>12.00</td><td[^>]*>10.00</td><td[^>]*>4.00</td>", page);
        Assert.Contains($"QPNM Dist {tag} Rum", Encoding.UTF8.GetString(await browser.PostForFile("Button2")));
    }

    [Fact]
    public async Task TemplateMasterFindsTheTemplatesOfTheName()
    {
        string tag = "T230 " + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate, PostedTablename) VALUES (@p0, 'Master', 1, 0, 'PCustomer'), (@p1, 'Master', 1, 1, 'PItem')",
            tag + " Outlets", "Other " + Random.Shared.Next(1000000, 9999999));
        using var browser = await Screen("60.000", "4202.000", "SelsalixTemplateMaster.aspx");
        var page = await browser.Post("btnGo", ("txtName", tag));
        Assert.Contains("<td>" + tag + " Outlets</td><td>Master</td><td>PCustomer</td>", page);
        Assert.DoesNotContain("<td>PItem</td>", page);
    }

    [Fact]
    public async Task SupplierTypeFindsTheTypesOfTheName()
    {
        string tag = "230S" + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'SUPPLIERTYPE', @p1, @p2), (@p3, 'ITEMTYPE', @p4, @p2)",
            Id15(), tag + " Importer", tag + "I", Id15(), tag + " Can");
        using var browser = await Screen("10.000", "4203.000", "SupplierType.aspx");
        var page = await browser.Post("btnSearch", ("txtName", tag), ("txtAlias", ""));
        Assert.Contains(">" + tag + " Importer</a>", page);
        Assert.DoesNotContain(tag + " Can", page);
        Assert.Contains(tag + " Importer", Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains(tag + " Importer", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }
}
