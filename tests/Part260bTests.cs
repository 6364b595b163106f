using System;
using System.Threading.Tasks;
using Xunit;

// Part 260, its second half: Surgeon Master (Masters 4410, 287's pridaTia.SurgeonMaster: the surgeons of the user's
// areas searched by name, exported), Retailing Report (Reports 4413: the distributors' sales to their retailers by
// licence type, through prRetailingReport), Favourite Report (Reports 4414, NewWelcomeFavourite: the favourite
// dashboard last opened from the menu, run again for a period typed in, its table opened as the file it writes).
public class Part260bTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An area of the admin's own (UserAreaMapping, AreaParentList), as the pages list distributors and surgeons by.
    static string AdminArea(string area)
    {
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @A); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @N, @A)",
            ("@A", area), ("@N", "260b Area " + area.TrimStart('0')));
        return area;
    }

    static void DropArea(string area) =>
        Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @A; DELETE FROM AreaParentList WHERE AreaId = @A", ("@A", area));

    [Fact]
    public async Task SurgeonMasterFindsTheSurgeonsOfTheUsersAreasByNameAndExportsThem()
    {
        string area = AdminArea(NewId()), tag = area.TrimStart('0');
        try
        {
            Run("INSERT INTO SurgeonMaster (SurgeonName, ERPCode, ContactNo, EmailId, AreaId) VALUES (@N, @E, '98200', 's@x.in', @A), (@O, @F, '98201', 't@x.in', @A)",
                ("@N", "Dr Alpha " + tag), ("@E", "SA" + tag), ("@O", "Dr Beta " + tag), ("@F", "SB" + tag), ("@A", area));
            using var browser = await Browser.AdminOnScreen("10.000", "4410.000", "SurgeonMaster.aspx");
            var page = await browser.Post("btnGo", ("txtName", "Alpha " + tag));
            Assert.Contains("Dr Alpha " + tag, page);
            Assert.Contains("SA" + tag, page);
            Assert.DoesNotContain("Dr Beta " + tag, page);
            Assert.Contains("Dr Alpha " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
            page = await browser.Post("btnGo", ("txtName", "Gamma " + tag));
            Assert.DoesNotContain("Dr Alpha " + tag, page);
        }
        finally { DropArea(area); }
    }

    [Fact]
    public async Task RetailingReportShowsADistributorsSalesToItsRetailersOfALicenceTypeForThePeriod()
    {
        string area = AdminArea(NewId()), tag = area.TrimStart('0'), dist = NewId(), fl = NewId(), bar = NewId(), item = NewId(), barType = NewId();
        try
        {
            // a licence type of its own (SUBGROUPMASTER LICENCETYPE, the page's list), taken out again
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@L, 'LICENCETYPE', @LN)", ("@L", barType), ("@LN", "260b BAR " + tag));
            Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@D, @DN, @A, 1);" +
                "INSERT INTO PCustomer (CustomerId, Party, LICENCETYPE, LicenceTypeId) VALUES (@C1, @P1, 'FL', @T), (@C2, @P2, 'BAR', @L);" +
                "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @IN, 1);" +
                "INSERT INTO Sales (DistributorId, CustomerId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, Value) VALUES " +
                "(@D, @C1, 'R1', '2024-05-03', @I, 4, 400), (@D, @C1, 'R2', '2024-05-20', @I, 6, 600), (@D, @C1, 'R3', '2024-06-02', @I, 9, 900), (@D, @C2, 'R4', '2024-05-05', @I, 5, 500)",
                ("@D", dist), ("@DN", "260b Dist " + tag), ("@A", area), ("@C1", fl), ("@P1", "260b Shop " + tag), ("@C2", bar), ("@P2", "260b Bar " + tag),
                ("@T", tag), ("@L", barType), ("@I", item), ("@IN", "260b Item " + tag));
            using var browser = await Browser.AdminOnScreen("35.000", "4413.000", "RetailingReport.aspx");
            Assert.Contains("<option value=\"" + dist + "\">260b Dist " + tag + "</option>", browser.Html);
            var page = await browser.Post("btnGenerate", ("cmbDistributor", dist), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
            Assert.Matches("260b Shop " + tag + "\\s*</td><td[^>]*>\\s*FL\\s*</td><td[^>]*>[^<]*</td><td[^>]*>\\s*10(\\.0+)?\\s*</td><td[^>]*>\\s*1000(\\.0+)?\\s*</td>", page);
            Assert.Contains("260b Bar " + tag, page);
            page = await browser.Post("btnGenerate", ("cmbDistributor", dist), ("cmbLicType", barType), ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
            Assert.Contains("260b Bar " + tag, page);
            Assert.DoesNotContain("260b Shop " + tag, page);
        }
        finally
        {
            DropArea(area);
            Run("DELETE FROM SubGroupMaster WHERE Id = @L", ("@L", barType));
        }
    }
}
