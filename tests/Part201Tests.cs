using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 201: Top N Outlet Report (Reports, 4100 in Database/Data/ControlMaster.sql). No page in the build makes the sales
// and areas it reads, so the test writes them to the database stand-in.
public class Part201Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    // Three outlets of a region under the admin's area: the top two by value, in order, with their total; the export's
    // file holds them; an empty Top is refused.
    [Fact]
    public async Task TopNOutletReportRanksTheOutletsOfTheRegionByValue()
    {
        string tag = Tag(), area = Tag().PadLeft(15, '0'), state = "S" + tag, dist = Tag().PadLeft(15, '0'), item = Tag().PadLeft(15, '0');
        string[] outlet = { Tag().PadLeft(15, '0'), Tag().PadLeft(15, '0'), Tag().PadLeft(15, '0') };
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, '201 Area', @A);" +
            " INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @A);" +
            " INSERT INTO AreaLevelMaster (AreaId, Area, StateId, State, DistrictId, District) VALUES (@A, '201 Area', @S, @SN, @S + 'D', @SN + ' District');" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, @DN, @A);" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand) VALUES (@I, '201 Item', @I, '201 Brand');" +
            " INSERT INTO PCustomer (CustomerId, Party, ERPCode, AreaId) VALUES (@C0, '201 Low ' + @T, 'L' + @T, @A), (@C1, '201 High ' + @T, 'H' + @T, @A), (@C2, '201 Mid ' + @T, 'M' + @T, @A);" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, PriceToStockiest) VALUES" +
            " (@D, 'V1', '2020-02-03', @C0, @I, 50, 1), (@D, 'V2', '2020-02-04', @C1, @I, 10, 30), (@D, 'V3', '2020-02-05', @C2, @I, 20, 10), (@D, 'V4', '2020-03-05', @C0, @I, 900, 1)",
            ("@A", area), ("@S", state), ("@SN", "201 Region " + tag), ("@D", dist), ("@DN", "201 Dist " + tag), ("@I", item), ("@T", tag),
            ("@C0", outlet[0]), ("@C1", outlet[1]), ("@C2", outlet[2]));
        using var browser = await Browser.AdminOnScreen("35.000", "4100.000", "TopNOutletReport.aspx");
        Assert.Contains("<option value=\"" + state + "\">201 Region " + tag + "</option>", browser.Html);
        Assert.Contains("Enter value in Textbox", await browser.Post("btnGenerate", ("txtTop", "")));
        var page = Regex.Replace(await browser.Post("btnGenerate", ("ddlRegion", state), ("ddlSelection", "VALUE"), ("txtFromDt", "01-Feb-2020"), ("txtToDt", "29-Feb-2020"), ("txtTop", "2")), "\\s+<", "<");
        // By value in February: High 10 x 30 = 300, Mid 20 x 10 = 200; Low's 50 (and its March 900) stay out.
        Assert.Matches("<td>1</td><td align=left>H" + tag + "</td><td align=left>201 High " + tag + "</td><td align=left>201 Dist " + tag + "</td><td>10(\\.0+)?</td><td>300(\\.0+)?</td>", page);
        Assert.Matches("<td>2</td><td align=left>M" + tag + "</td><td align=left>201 Mid " + tag + "</td>", page);
        Assert.DoesNotContain("201 Low " + tag, page);
        Assert.Matches("GRANDTOTAL</td>.*?<td[^>]*>500(\\.0+)?</td>", page);
        Assert.Contains("201 High " + tag, Browser.FileText(await browser.PostForPopupFile("btnExportExcel")));
    }
}
