using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 266: Company Purchases Importing (Imports 4440: the chosen file is kept in IMPORTPATH's CompanyPurchase folder
// and handed to the inspection tool, stubs/fileinspection, whose day's log the page shows; the company purchases
// importer it then starts is not here) and New Order Placement (Transactions 4441: the received orders with cases still
// to place, by distributor; a row opens 242's Placement Details with the order). No built page makes the distributors
// or received orders, so the tests write them.
public class Part266Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task CompanyPurchasesImportingKeepsTheFileAndShowsItsInspectionAndRefusesNoFile()
    {
        string name = "P266_" + NewId() + ".csv", saved = Path.Combine(Browser.SiteFolder(), "Import", "CompanyPurchase", name);
        try
        {
            using var browser = await Browser.AdminOnScreen("30.000", "4440.000", "CompanyPurchasesImporting.aspx");
            Assert.Contains("Select File", await browser.PostFiles("btnExecute", ("fupImportCSV", "", Array.Empty<byte>())));
            var content = Encoding.ASCII.GetBytes("ERPCode,ItemCode,VoucherNumber,VoucherDate,PurchaseQuantity\r\nP266,I266,V266,05/01/2026,12\r\n");
            // An earlier run in the tool's day's log: the page shows only the lines of the run it started, without their
            // "called" lines.
            string log = Path.Combine(Browser.SiteFolder(), "IFITool", "Log", "InspectionLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            File.AppendAllText(log, $"{DateTime.Now} ### StartProcess called\r\n{DateTime.Now} ### COMPANYPRIM : {name} earlier run\r\n");
            var page = await browser.PostFiles("btnExecute", ("fupImportCSV", name, content));
            Assert.DoesNotContain("Select File", page);
            Assert.Matches("id=\"lblProgressMessage\"[^>]*> File inspection stand-in: no inspection rules here, no file inspected<br /></span>", page);
            Assert.DoesNotContain(name + " earlier run", page);
            Assert.DoesNotContain("File Imported successfully", page);
            Assert.Equal(content, File.ReadAllBytes(saved));
        }
        finally { File.Delete(saved); }
    }

    [Fact]
    public async Task NewOrderPlacementListsTheDistributorsOrdersWithCasesLeftAndOpensTheirPlacement()
    {
        string area = NewId(), dist = NewId(), other = NewId(), order = NewId(), otherOrder = NewId(), item = NewId(), tag = "P266 " + order;
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P266 Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        try
        {
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p3, 1), (@p2, @p4, @p3, 1)", dist, tag + " Dist", other, area, tag + " Other");
            Run("INSERT INTO OrderReceivedMaster (Id, DistributorId, IndentDate, DispatchDate, Remarks) VALUES (@p0, @p1, '2026-01-05', '2026-01-20', @p2), (@p3, @p4, '2026-01-06', '2026-01-21', @p5)",
                order, dist, tag + " Mine", otherOrder, other, tag + " Theirs");
            Run("INSERT INTO OrderReceivedDetails (OrderId, ItemId, Qty) VALUES (@p0, @p2, 10), (@p1, @p2, 5); INSERT INTO ItemMaster (Id, Name) VALUES (@p2, @p3); INSERT INTO PItem (ItemId, Item, ItemSize) VALUES (@p2, @p3, '750ML')",
                order, otherOrder, item, tag + " Item");
            using var browser = await Browser.AdminOnScreen("45.000", "4441.000", "NewOrderPlacement.aspx");
            Assert.Contains($"value=\"{dist}\">{tag} Dist</option>", browser.Html);
            Assert.Contains(tag + " Theirs", browser.Html);
            var page = await browser.Post("btnSearch", ("ddlDistributor", dist));
            Assert.Contains(tag + " Mine", page);
            Assert.Contains("05 Jan 2026", page);
            Assert.DoesNotContain(tag + " Theirs", page);
            var link = "NewPlacementDetails.aspx?ORDERID=" + order;
            Assert.Matches("onmouseup=\"javascript:window.parent.frames\\[('|&#39;)Detail('|&#39;)\\].location.href=('|&#39;)" + Regex.Escape(link), page);
            Assert.Matches(tag + " Item</td><td>10(\\.0+)?</td>", await browser.Open(link));
        }
        finally { Run("DELETE FROM UserAreaMapping WHERE UserId = @p0 AND UserAreaId = @p1", Admin, area); }
    }
}
