using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 100 (p100b's share): Sales Additional Details (Transactions), where a distributor records each sales voucher's
// hospital, surgeon, sales representative, surgery date and the batch numbers of its items (in its popup,
// SalesAdditionalBatchDetails), and Shipment Daily Dispatch (Reports, tempDailyDispatch.aspx). No page in the build makes
// distributors, their users, sales or the company's dispatches, so the tests write theirs to the database stand-in.
public class Part100bTests
{
    const string Admin = "000000000000001";

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // Logs in, opens the group's tile on the menu and the screen's tile, and opens the page that it leads to.
    static async Task<Browser> FromTheMenu(string login, string password, string group, string screen, string page)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", password));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains("go('" + page + "')", await browser.Post("Btn-" + screen));
        await browser.Open(page);
        return browser;
    }

    // A distributor's user (who logs in and has the screen on the menu) in an area of a region, a hospital there with a
    // sales voucher of one item, a surgeon and a sales representative of the region. Answers the voucher's ids.
    static (string Login, string Dist, string Voucher, string Hospital, string Surgeon, string Rep, string Tag) MakeVoucher()
    {
        string user = NewId(), dist = NewId(), region = NewId(), area = NewId(), hospital = NewId(), item = NewId(), rep = NewId();
        string tag = "100b" + area.Substring(8), voucher = "VX9-S" + Random.Shared.Next(100000000, int.MaxValue);
        Sql("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + Db.Pw + "', 3, 1, 0, @p3)", user, tag + " Distributor", "u" + tag, area);
        Sql("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (45.000, @p0, 0), (2001.000, @p0, 0)", user);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, UserId, AreaId, RegionId, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, 1)", dist, tag + " Distributor", user, area, region);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", region + "," + area + ",");
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId) VALUES (@p0, @p1, @p2)", area, tag + " Area", region);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", user, region);
        Sql("INSERT INTO UserMaster (Id, Name, Type, IsActive, AreaId) VALUES (@p0, @p1, 2, 1, @p2)", rep, tag + " Rep", area);
        Sql("INSERT INTO SurgeonMaster (SurgeonName, ERPCode, AreaId) VALUES (@p0, @p1, @p2)", tag + " Surgeon", "S" + tag, area);
        string surgeon = Convert.ToString(Sql("SELECT Id FROM SurgeonMaster WHERE ERPCode = @p0", "S" + tag));
        Sql("INSERT INTO PCustomer (CustomerId, Party, ERPCode, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", hospital, tag + " Hospital", "H" + tag, area);
        Sql("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, @p3)", dist, "C" + tag, tag + " Party", hospital);
        Sql("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, @p1, @p2, @p3)", dist, "I" + tag, tag + " Implant", item);
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, CustomerCode, ItemCode) VALUES (@p0, @p1, '2024-03-05', @p2, @p3, 4, @p4, @p5)",
            dist, voucher, hospital, item, "C" + tag, "I" + tag);
        return ("u" + tag, dist, voucher, hospital, surgeon, rep, tag);
    }

    [Fact]
    public async Task SalesAdditionalDetailsSavesTheVouchersHospitalSurgeonAndBatches()
    {
        var v = MakeVoucher();
        using var browser = await FromTheMenu(v.Login, "pw", "45.000", "2001.000", "SalesAdditionalDetails.aspx");
        Assert.Contains(v.Voucher, browser.Html);
        Assert.Contains("C" + v.Tag, browser.Html);
        Assert.Contains($"<option value=\"{v.Surgeon}\">{v.Tag} Surgeon-S{v.Tag}</option>", browser.Html);
        Assert.Contains($"<option value=\"{v.Rep}\">{v.Tag} Rep</option>", browser.Html);
        Uri url = browser.Url; string html = browser.Html;

        // The row's Batch Numbers popup: the voucher's item, given a batch number.
        var popup = await browser.Open($"SalesAdditionalBatchDetails.aspx?vouchernumber={v.Voucher}&distributorid={v.Dist}");
        Assert.Contains(v.Tag + " Implant", popup);
        Assert.Contains("self.window.close()", await browser.Post("btnSaveBatchAdditionalDetails", ("gdv$ctl02$txtBatchNumber", "B" + v.Tag)));

        browser.Back(url, html);
        var page = await browser.Post("btnSaveAdditionalDetails", ("gdv$ctl02$hdfCustomerid", v.Hospital), ("gdv$ctl02$hdfSurgeonId", v.Surgeon),
            ("gdv$ctl02$hdfSalesRepId", v.Rep), ("gdv$ctl02$txtSurgeryDate", "15-Mar-2024"), ("gdv$ctl02$txtRemark", v.Tag + " knee"));
        Assert.Contains("Record Save Successfully.", page);
        Assert.DoesNotContain(v.Voucher, page);  // saved vouchers leave the list
        Assert.Equal(v.Tag + " knee", Sql("SELECT Remark FROM SalesAdditionalDetails WHERE DistributorId = @p0 AND VoucherNumber = @p1 AND HospitalId = @p2 AND SurgeonId = @p3 AND SalesRepId = @p4 AND DateOfSurgery = '2024-03-15'",
            v.Dist, v.Voucher, v.Hospital, v.Surgeon, v.Rep));
        Assert.Equal("B" + v.Tag, Sql("SELECT BatchNumber FROM SalesAdditionalBatchDetails WHERE DistributorId = @p0 AND VoucherNumber = @p1 AND ItemCode = @p2", v.Dist, v.Voucher, "I" + v.Tag));
    }

    [Fact]
    public async Task SalesAdditionalDetailsWithoutASurgeryDateAreRefused()
    {
        var v = MakeVoucher();
        using var browser = await FromTheMenu(v.Login, "pw", "45.000", "2001.000", "SalesAdditionalDetails.aspx");
        var page = await browser.Post("btnSaveAdditionalDetails", ("gdv$ctl02$hdfCustomerid", v.Hospital), ("gdv$ctl02$hdfSurgeonId", v.Surgeon), ("gdv$ctl02$hdfSalesRepId", v.Rep));
        Assert.Contains("All fields are required except remark...", page);
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM SalesAdditionalDetails WHERE VoucherNumber = @p0", v.Voucher)));
    }

    // The sheet of the page's export, filled in for the voucher: A the distributor, C the voucher, I, L and O the chosen
    // hospital's, surgeon's and representative's ids, Q the surgery date, R the remark, S1 the key of the user it was made
    // for; each item row T the item, W its batch number, X and Y its voucher and distributor.
    static byte[] Sheet(string keyUser, (string Login, string Dist, string Voucher, string Hospital, string Surgeon, string Rep, string Tag) v)
    {
        var key = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("SalesAdditionalDetils_" + keyUser)));
        return Part100aTests.Workbook(
            new[] { "DistributorID", "ERP Code", "Voucher Number", "Voucher Date", "Party Code", "Party Name", "Code | Name", "Hospital Name", "HospitalID", "Code | Name", "Surgeon Name", "SurgeonID",
                "Code | Name", "Sales Representative", "SalesRepID", "Batch No", "Surgery Date", "Remark", key, "Item Code", "Item Name", "Sale Quantity", "Batch No", "Voucher No", "Distributorid" },
            new[] { v.Dist, "", v.Voucher, "05/Mar/2024", "C" + v.Tag, v.Tag + " Party", "H" + v.Tag, v.Tag + " Hospital", v.Hospital, "S" + v.Tag, v.Tag + " Surgeon", v.Surgeon,
                v.Tag + " Rep", v.Tag + " Rep", v.Rep, "", "15-Mar-2024", v.Tag + " hip", "", "I" + v.Tag, v.Tag + " Implant", "4", "X" + v.Tag, v.Voucher, v.Dist });
    }

    [Fact]
    public async Task SalesAdditionalDetailsImportSavesTheFilledSheet()
    {
        var v = MakeVoucher();
        string user = Convert.ToString(Sql("SELECT Id FROM UserMaster WHERE Login = @p0", v.Login));
        using var browser = await FromTheMenu(v.Login, "pw", "45.000", "2001.000", "SalesAdditionalDetails.aspx");
        Uri url = browser.Url; string html = browser.Html;
        // A sheet made for another user is refused.
        Assert.Contains("File is not valid .", await browser.PostFiles("btnImportExcel", ("FileUpload1", "p100b" + v.Voucher + "o.xlsx", Sheet(Admin, v))));
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM SalesAdditionalDetails WHERE VoucherNumber = @p0", v.Voucher)));
        // A file that is no workbook (.xls or .xlsx, as the export makes) is refused and not kept in the sheets' folder.
        browser.Back(url, html);
        Assert.Contains("File is not valid .", await browser.PostFiles("btnImportExcel", ("FileUpload1", "p100b" + v.Voucher + ".txt", Sheet(user, v))));
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Browser.SiteFolder(), "SalesAdditionalDetailsSheet", "p100b" + v.Voucher + ".txt")));

        browser.Back(url, html);
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "p100b" + v.Voucher + ".xlsx", Sheet(user, v)));
        Assert.Contains("Excel Sheet Imported Succesfully.", page);
        Assert.DoesNotContain(v.Voucher, page);
        Assert.Equal(v.Tag + " hip", Sql("SELECT Remark FROM SalesAdditionalDetails WHERE DistributorId = @p0 AND VoucherNumber = @p1 AND HospitalId = @p2 AND SurgeonId = @p3 AND SalesRepId = @p4 AND DateOfSurgery = '2024-03-15'",
            v.Dist, v.Voucher, v.Hospital, v.Surgeon, v.Rep));
        Assert.Equal("X" + v.Tag, Sql("SELECT BatchNumber FROM SalesAdditionalBatchDetails WHERE DistributorId = @p0 AND VoucherNumber = @p1 AND ItemCode = @p2", v.Dist, v.Voucher, "I" + v.Tag));
    }

    [Fact]
    public async Task ShipmentDailyDispatchSumsTheDayAndTheMonthByArea()
    {
        string dist = NewId(), area = NewId(), tag = "100b" + area.Substring(8);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", dist, tag + " Distributor", area, tag + " Area");
        // Dispatched on the day (5 at 10), earlier in the month (7 at 10), the month before and the day after (not counted).
        foreach (var (date, quantity) in new[] { ("2019-02-20", 5), ("2019-02-03", 7), ("2019-01-31", 100), ("2019-02-21", 50) })
            Sql("INSERT INTO CompanyPurchases (DistributorId, VoucherNumber, VoucherDate, PurchaseQuantity, PriceToStockiest) VALUES (@p0, @p1, @p2, @p3, 10)", dist, "D" + tag, date, quantity);

        using var browser = await FromTheMenu("admin", "admin", "35.000", "2002.000", "tempDailyDispatch.aspx");
        var page = await browser.Post("btnDisplay", ("txtDate", "20-Feb-2019"));
        Assert.Matches("FOR THE MONTH OF \\w+-2019 Till 20-\\w+-2019", page);
        Assert.Matches(tag + " Area</td><td[^>]*>5(\\.0+)?</td><td[^>]*>50\\.00</td><td[^>]*>12(\\.0+)?</td><td[^>]*>120\\.00</td>", page);

        // Excel and Text send the report: the area's row in each.
        Assert.Matches(tag + " Area</td><td[^>]*>5(\\.0+)?</td>", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Button2", ("txtDate", "20-Feb-2019"))));
        Assert.Matches("(^|\n)" + tag + " Area,5(\\.0+)?,50\\.00,12(\\.0+)?,120\\.00\n", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText", ("txtDate", "20-Feb-2019"))));
    }
}
