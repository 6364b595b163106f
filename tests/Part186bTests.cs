using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 186, second half: Report Control Master (Administration 3950), Scheme Exception Customer CSV (Imports 3951),
// Scheme Revert (Transactions 3952), the Area Jumping Report (Reports 3953) and the Licence Expired notice
// (Administration 3954), each opened from the menu.
public class Part186bTests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> OpenFromMenu(string group, string tile, string page) => Browser.AdminOnScreen(group, tile, page);

    // A control saved under a group; the same name again is refused, and Update moves it to the group then chosen.
    [Fact]
    public async Task ReportControlMasterSavesAControlOnce()
    {
        var name = "P186 Control " + NewId();
        try
        {
            using var browser = await OpenFromMenu("60.000", "3950.000", "ReportControlMaster.aspx");
            Assert.Contains("<option value=\"HALFYEAR\">HALFYEAR</option>", browser.Html);
            await browser.Post("btnSave", ("txtControlName", name), ("cmbControl", "HALFYEAR"), ("CheckBox1", "on"));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ReportControlMaster WHERE ControlName = @p0 AND ControlId = 'HALFYEAR' AND IsApplicable = 1", name)));
            Assert.Contains("Item Already Exist, Do You Want to Update", await browser.Post("btnSave", ("txtControlName", name), ("cmbControl", "YEAR")));
            // Update moves this control to the group; the group's other controls keep their names
            Sql("INSERT INTO ReportControlMaster (ControlName, ControlId) VALUES (@p0, 'YEAR')", name + " other");
            await browser.Post("btnUpdate", ("txtControlName", name), ("cmbControl", "YEAR"));
            Assert.Equal("YEAR", Sql("SELECT ControlId FROM ReportControlMaster WHERE ControlName = @p0", name));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ReportControlMaster WHERE ControlName = @p0", name + " other")));
        }
        finally { Sql("DELETE FROM ReportControlMaster WHERE ControlName LIKE @p0", name + "%"); }
    }

    // A CSV in the columns the page reads (SchemeId, ControlId, ControlValue): the customer's row is saved with
    // the ids padded, the row of a customer that does not exist is listed back.
    [Fact]
    public async Task SchemeExceptionCustomerCsvSavesTheKnownCustomers()
    {
        string customer = NewId(), unknown = NewId();
        int scheme = Random.Shared.Next(1000000, int.MaxValue);
        Sql("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, 'P186 Customer'); INSERT INTO SchemeMaster (Id, Name) VALUES (@p1, 'P186 Scheme')", customer, scheme);
        using var browser = await OpenFromMenu("30.000", "3951.000", "SchemeExceptionCustomerCSV.aspx");
        var csv = $"SchemeId,ControlId,ControlValue\n{scheme},CUSTOMER,{customer.TrimStart('0')}\n{scheme},CUSTOMER,{unknown}\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "exceptions.csv", Encoding.UTF8.GetBytes(csv)));
        Assert.Contains("File Upload Successfully.", page);
        Assert.Matches(unknown + "</td><td>Invalid ControlId or ControlValue<", page);
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM SchemeExecptionCustomer WHERE SchemeId = @p0 AND ControlId = 'CUSTOMER' AND ControlValue = @p1", scheme.ToString().PadLeft(15, '0'), customer)));
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM SchemeExecptionCustomer WHERE ControlValue = @p0", unknown)));
    }

    // A state's uploaded scheme of January 2026 is found by its SPR (the name before ';') and reverted with a remark.
    [Fact]
    public async Task SchemeRevertSendsTheSchemeBack()
    {
        string state = NewId(), area = NewId(), spr = "P186SPR" + state.TrimStart('0');
        int scheme = Random.Shared.Next(1000000, int.MaxValue);
        Sql("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@p0, 'P186 Area', @p1, 'P186 State'); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P186 Area', @p1 + ',' + @p0)", area, state);
        Sql("INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, SchemeArea, UploadFlag, GroupScheme) VALUES (@p0, @p1, '2026-01-01', '2026-01-20', @p2, 1, 0)", scheme, spr + ";Jan", area);
        using var browser = await OpenFromMenu("45.000", "3952.000", "SchemeRevert.aspx");
        Assert.Contains("Please select State.", await browser.Post("btnGetSPR", ("ddlMonth", "1"), ("ddlYear", "2026")));
        Assert.Contains($"<option value=\"{spr}\">", await browser.Post("btnGetSPR", ("ddlState", state), ("ddlMonth", "1"), ("ddlYear", "2026")));
        Assert.Contains("Please select SPR.", await browser.Post("btnGo", ("ddlSPR", "Select SPR")));
        var page = await browser.Post("btnGo", ("ddlSPR", spr));
        var box = Regex.Match(page, "name=\"([^\"]*chkbox)\"[^>]*>(?:(?!chkbox).)*?>" + scheme + "<", RegexOptions.Singleline).Groups[1].Value;
        Assert.NotEqual("", box);
        page = await browser.Post("btnUpdate", (box, "on"));
        Assert.DoesNotContain(">" + scheme + "<", page);
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM SchemeMaster WHERE Id = @p0 AND UploadFlag = 1", scheme)));
        Assert.StartsWith("Reverted,ByUser:000000000000001,OnDate:", (string)Sql("SELECT Remarks FROM SchemeMaster WHERE Id = @p0", scheme));
    }

    // A customer whose default distributor for an item is one, billed for it by another in January 2026: the
    // report lists that sale (not the default one's) and exports it; a month to come is refused.
    [Fact]
    public async Task AreaJumpingReportListsSalesByAnotherDistributor()
    {
        string area = NewId(), home = NewId(), other = NewId(), customer = NewId(), item = NewId();
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, 'P186 Jump Area', @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @p0)", area);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, 'P186 Home ' + @p0, @p2), (@p1, 'P186 Other ' + @p1, @p2)", home, other, area);
        Sql("INSERT INTO PCustomer (CustomerId, Party) VALUES (@p0, 'P186 Jumper ' + @p0); INSERT INTO PItem (ItemId, Item) VALUES (@p1, 'P186 Item')", customer, item);
        Sql("INSERT INTO DefaultDistributor (DistributorId, CustomerId, ItemId, FromDate) VALUES (@p0, @p1, @p2, '2025-01-01')", home, customer, item);
        Sql("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES (@p0, 'V1', '2026-01-10', @p2, @p3, 5), (@p1, 'V2', '2026-01-11', @p2, @p3, 3)", other, home, customer, item);
        try
        {
            using var browser = await OpenFromMenu("35.000", "3953.000", "pmgr.dis_customerareajumpingreport.aspx");
            Assert.Contains($"<option value=\"{other}\">P186 Other {other}</option>", browser.Html);
            Assert.Contains("Please select valid Month/Year", await browser.Post("btnGenrate", ("ddlMonth", "12"), ("ddlYear", "2035")));
            var page = await browser.Post("btnGenrate", ("ddlMonth", "1"), ("ddlYear", "2026"), ("ddlDistributor", other));
            Assert.Matches($"P186 Jumper {customer}</td><td>P186 Item</td><td>P186 Home {home}</td><td>P186 Other {other}</td><td>5", page);
            var file = Browser.FileText(await browser.PostForPopupFile("btnExcel", ("ddlMonth", "1"), ("ddlYear", "2026"), ("ddlDistributor", other)));
            Assert.Contains("P186 Jumper " + customer, file);
            Assert.Contains("P186 Other " + other, file);
        }
        finally { Sql("DELETE FROM UserAreaMapping WHERE UserAreaId = @p0", area); }
    }

    [Fact]
    public async Task LicenceExpiredShowsTheNotice()
    {
        using var browser = await OpenFromMenu("60.000", "3954.000", "pmgr.licenseexpire.aspx");
        Assert.Contains("Your licence has expired.", browser.Html);
    }
}
