/*
 * Tests an item link CSV import, adding a user in an area, and a sales analysis report builder, by
 * writing rows with Scalar and then driving each screen as the admin. Scalar goes through
 * Db.Positional for inserts and reads alike, binding values as @p0 onward, and one call can carry
 * several statements separated by semicolons. The CSV tests download the page's own template and
 * append rows to it, so the header comes from the page itself. The sales analysis tests build the
 * report step by step, rows, then columns, then criteria, each as its own post, before Generate
 * returns a viewer id that is then opened.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 046, second half: Item Link Update Through CSV (NewPartyUpdateTargetId, Imports, 9465); User Details (Administration,
// 9466, in add mode: UserDetails.aspx?id=, now 180's fuller copy, which wants a salesman's parent; 9467/9468 are its User - Edit/Delete rights, which enable its buttons); Sales Analysis (ReportCriterias_Trans, Reports, 9469).
public class Part046dTests
{
    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> OpenScreen(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    [Fact]
    public async Task ItemLinkCsvRepointsTheLinkAndItsSales()
    {
        // The code ends with the last six characters of the distributor id, so an id ending 123456
        // gives P46D123456.
        string dist = NewId(), oldItem = NewId(), newItem = NewId(), code = "P46D" + dist[^6..];
        // The link starts on the old item, and one sale carries the old item with the link's code.
        // Both should move to the new item after the import.
        Scalar("INSERT INTO PItem (ItemId, Item) VALUES (@p0, 'P046d Old'); INSERT INTO PItem (ItemId, Item) VALUES (@p1, 'P046d New');" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, OpeningStock, InsertDate) VALUES (@p2, @p3, 'Soap', @p0, 0, '2020-01-01');" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, SaleQuantity) VALUES (@p2, 'V1', '2021-05-01', @p0, @p3, 5)", oldItem, newItem, dist, code);
        using var browser = await OpenScreen("30.000", "9465.000", "NewPartyUpdateTargetId.aspx");
        // An upload with no file name and no bytes is refused before any row is read.
        Assert.Contains("Please select File for Upload", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
        // The page's own template, as it hands it out, filled in: a good row and one whose item is unknown.
        var csv = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnDownload")) + $"{dist},{code},{newItem},True,False,2\n{dist},{code}X,{NewId()},False,False,\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "p046d.csv", Encoding.ASCII.GetBytes(csv)));
        // The import goes on past the bad row and lists it together with its reason.
        Assert.Contains("Below entries Has incorrect Data.", page);
        Assert.Contains("TargetId not exists in Selsalix Master", page);
        // The export of the rejected entries contains the rejected code.
        Assert.Contains(code + "X", Browser.FileText(await browser.PostForPopupFile("btnExportExcel")));
        // The good row was applied even though the same file held a bad one.
        Assert.Equal(newItem, Scalar("SELECT TargetId FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code));
        // The fourth CSV column, True, is stored in QuantityInCase and read back as a boolean.
        Assert.Equal(true, Scalar("SELECT QuantityInCase FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code));
        // The old sale's ItemId now follows the link to the new item.
        Assert.Equal(newItem, Scalar("SELECT ItemId FROM Sales WHERE DistributorId = @p0", dist));
    }

    // A row whose conversion cell is empty gets 1, not the conversion of the row before it.
    [Fact]
    public async Task ItemLinkCsvGivesAnEmptyConversionOne()
    {
        string dist = NewId(), oldItem = NewId(), newItem = NewId(), code = "P46E" + dist[^6..];
        // Two links, A and B, for the same distributor both start on the old item.
        Scalar("INSERT INTO PItem (ItemId, Item) VALUES (@p0, 'P046d Old'); INSERT INTO PItem (ItemId, Item) VALUES (@p1, 'P046d New');" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, OpeningStock, InsertDate) VALUES (@p2, @p3, 'Soap', @p0, 0, '2020-01-01');" +
            " INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, OpeningStock, InsertDate) VALUES (@p2, @p4, 'Salt', @p0, 0, '2020-01-01')", oldItem, newItem, dist, code + "A", code + "B");
        using var browser = await OpenScreen("30.000", "9465.000", "NewPartyUpdateTargetId.aspx");
        // Row A carries a conversion of 2 and row B leaves it empty, so B would end up with 2 if
        // the value carried over from one row to the next.
        var csv = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnDownload")) + $"{dist},{code}A,{newItem},True,False,2\n{dist},{code}B,{newItem},True,False,\n";
        Assert.Contains("File Upload Successfully.", await browser.PostFiles("btnImportExcel", ("FileUpload1", "p046e.csv", Encoding.ASCII.GetBytes(csv))));
        // DealerEndConversion is converted to double, so the comparison does not depend on the
        // column's numeric type.
        Assert.Equal(2.0, Convert.ToDouble(Scalar("SELECT DealerEndConversion FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code + "A")));
        Assert.Equal(1.0, Convert.ToDouble(Scalar("SELECT DealerEndConversion FROM ItemLink WHERE DistributorId = @p0 AND Code = @p1", dist, code + "B")));
    }

    [Fact]
    public async Task UserDetailsAddsTheUserInItsArea()
    {
        // The parent id is drawn from a smaller range than NewId uses but padded to the same 15
        // characters. The login ends with the last seven characters of the area id.
        string area = NewId(), login = "p46d" + area[^7..], parent = Random.Shared.Next(1000000, 1000000000).ToString().PadLeft(15, '0');
        // The area is a SubGroupMaster row of group AREA, and the parent is an active user of type
        // 1.
        Scalar("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1); INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p2, 'P046d Parent', 1, 1)", area, "P046d Area " + area, parent);
        using var browser = await OpenScreen("60.000", "9466.000", "UserDetails.aspx?id=");
        Assert.Contains(">Salesman</option>", browser.Html);
        // A post with only name, login and type is refused because required fields are empty.
        Assert.Contains("should not be empty", await browser.Post("btnUpdate", ("txtName", "P046d User"), ("txtLogin", login), ("ddlUserType", "1")));
        // The area id and name and the parent's name and id fill the missing fields, with
        // txtUserID carrying the parent's id.
        await browser.Post("btnUpdate", ("txtName", "P046d User"), ("txtLogin", login), ("ddlUserType", "1"), ("txtAreaID", area), ("txtAreaName", "P046d Area " + area), ("txtParent", "P046d Parent"), ("txtUserID", parent));
        // Finding the new user by login, name, area and type shows that the save stored both the
        // area and the type.
        var id = (string)Scalar("SELECT Id FROM UserMaster WHERE Login = @p0 AND Name = 'P046d User' AND AreaId = @p1 AND Type = 1", login, area);
        // Exactly one mapping row must tie the new user to the area.
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", id, area)));
    }

    // Generate: the items' sales this month of one distributor, by item and month, in 029's viewer (Test.aspx?ID=).
    [Fact]
    public async Task SalesAnalysisGeneratesItsReportInTheViewer()
    {
        // The tag is the last six characters of the distributor id, which keeps the item and
        // distributor names specific to this run.
        string dist = NewId(), soap = NewId(), salt = NewId(), other = NewId(), tag = dist[^6..];
        // Both distributors are tied to the admin's id in division 'P046'.
        Scalar("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1); INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p2, @p3, 1);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, 'P046', '000000000000001');" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p2, 'P046', '000000000000001')", dist, "P046d Dist " + tag, other, "P046d Other " + tag);
        Scalar("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1); INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p2, @p3, 1)", soap, "P046d Soap " + tag, salt, "P046d Salt " + tag);
        var today = DateTime.Today;
        // This month: 10 + 5 soap and 7 salt at the chosen distributor, 20 soap at the other; 40 soap a year before.
        foreach (var (d, date, item, qty) in new[] { (dist, today, soap, 10), (dist, today, soap, 5), (dist, today, salt, 7), (other, today, soap, 20), (dist, today.AddYears(-1), soap, 40) })
            Scalar("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@p0, 'P046d', @p1, @p2, @p3, 0)", d, date, item, qty);

        using var browser = await OpenScreen("35.000", "9469.000", "ReportCriterias_Trans.aspx");
        // Rows are grouped by item and columns by month, and each choice is its own post.
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        await browser.Post("btnAddCol", ("lstGroup", "MONTH"));
        // Posting ddlCriteria as the event target fills the value list with distributors before
        // one of them is added.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlCriteria"), ("ddlCriteria", "DISTRIBUTOR"));
        await browser.Post("btnAddCriteria", ("ddlCriteria", "DISTRIBUTOR"), ("ddlValue", dist));
        // The Generate reply holds a Test.aspx link whose ID is captured; an empty capture means
        // no link came back.
        var id = Regex.Match(await browser.Post("btnGenrate", ("ddlCriteria", "DISTRIBUTOR")), @"Test\.aspx\?ID=([0-9A-Za-z]+)").Groups[1].Value;
        Assert.NotEqual("", id);
        var page = await browser.Open("Test.aspx?ID=" + id);
        // The month header uses the invariant-culture MMM-yyyy form, for example Mar followed by a
        // hyphen and the year.
        Assert.Contains(today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture), page);
        // Salt's row comes before soap's, and each item's quantity appears in two cells with three
        // decimals.
        Assert.Matches(Browser.Cells("P046d Salt " + tag, "7.000", "7.000") + "[\\s\\S]*" + Browser.Cells("P046d Soap " + tag, "15.000", "15.000"), page);
        // The grand total is 15 soap plus 7 salt, which is 22.
        Assert.Matches(Browser.Cells("GRANDTOTAL", "22.000", "22.000"), page);
    }

    // Date Wise with a day that is no number is refused with its message instead of an error page.
    [Fact]
    public async Task SalesAnalysisRefusesADayThatIsNoNumber()
    {
        using var browser = await OpenScreen("35.000", "9469.000", "ReportCriterias_Trans.aspx");
        await browser.Post("btnAddRows", ("lstGroup", "ITEM"));
        // Date Wise is chosen through a post-back on cmbOption before Generate is posted with a
        // day count that is not a number.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbOption"), ("cmbOption", "Date Wise"));
        Assert.Contains("Day Cannot be greater less than 0 and greater than 31",
            await browser.Post("btnGenrate", ("lblFromDt", "01-Jan-2025"), ("lblToDt", "31-Jan-2025"), ("txtNDays", "x")));
    }

    [Fact]
    public async Task SalesAnalysisOpensWithItsControlsAndRefusesNoDates()
    {
        using var browser = await OpenScreen("35.000", "9469.000", "ReportCriterias_Trans.aspx");
        // When the page first opens, the criteria list already offers DISTRIBUTOR and a Select
        // Filter entry.
        Assert.Contains(">DISTRIBUTOR</option>", browser.Html);
        Assert.Contains(">Select Filter</option>", browser.Html);
        // Choosing Last N Days and then generating with an empty day count is refused with the
        // date format message.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbOption"), ("cmbOption", "Last N Days"));
        Assert.Contains("Invalid Date, Enter date in 'dd-MMM-yyyy' format", await browser.Post("btnGenrate", ("txtNDays", "")));
    }
}
