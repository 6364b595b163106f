using System;
using System.Threading.Tasks;
using Xunit;

// Part 260, its second half: Surgeon Master (Masters 4410, 287's pridaTia.SurgeonMaster: the surgeons of the user's
// areas searched by name, searched again when its Surgeon Details popup saves, exported), Retailing Report (Reports 4413: the distributors' sales to their retailers by
// licence type, through prRetailingReport), Favourite Report (NewWelcomeFavourite, opened by a favourite's tile: the favourite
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
            // Surgeon Details (the grid's popup) saves and clicks the list's btnSelectedRecord: the search runs again.
            Run("UPDATE SurgeonMaster SET ContactNo = '97777' WHERE ERPCode = @E", ("@E", "SA" + tag));
            Assert.Contains("97777", await browser.Post("btnSelectedRecord"));
            Assert.Contains("97777", Browser.FileText(await browser.PostForPopupFile("Export")));
            page = await browser.Post("btnGo", ("txtName", "Gamma " + tag));
            Assert.DoesNotContain("Dr Alpha " + tag, page);
        }
        finally { DropArea(area); }
    }

    // From the last of three pages, a new search of two pages, then Surgeon Details' refresh: the new search's first page.
    [Fact]
    public async Task SurgeonMasterRefreshesANewSearchFromItsFirstPage()
    {
        string area = AdminArea(NewId()), tag = area.TrimStart('0');
        try
        {
            for (int i = 1; i <= 41; i++)
                Run("INSERT INTO SurgeonMaster (SurgeonName, ERPCode, AreaId) VALUES (@N, @E, @A)", ("@N", $"Dr Pager {tag} {i:00}"), ("@E", (i <= 21 ? "PA" : "PB") + tag), ("@A", area));
            using var browser = await Browser.AdminOnScreen("10.000", "4410.000", "SurgeonMaster.aspx");
            await browser.Post("btnGo", ("txtName", "Pager " + tag));
            Assert.Contains($"Dr Pager {tag} 41", await browser.Post("none", ("__EVENTTARGET", "dgRightNav"), ("__EVENTARGUMENT", "LAST")));
            await browser.Post("btnGo", ("txtName", ""), ("txtERPCode", "PA" + tag));
            Assert.Contains($"Dr Pager {tag} 01", await browser.Post("btnSelectedRecord"));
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

    // A favourite dashboard (a sales analysis of a distributor's items) with its tile, as AddFavouriteReport saves them,
    // opened from the menu (Menu.aspx?FavoriteId=), then Favourite Report: from date to date, Generate writes its table
    // for that period to the file it opens; a date it can't read is refused with its message.
    [Fact]
    public async Task FavouriteReportRunsTheLastOpenedFavouriteForThePeriodTyped()
    {
        string dist = NewId(), item = NewId(), fav = NewId(), tag = fav.TrimStart('0');
        int tile = Random.Shared.Next(100000, 99999999);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@D, @N, 1);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, '260', '000000000000001');" +
            "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @IN, 1);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@D, 'V260', '2024-05-02', @I, 3, 0), (@D, 'V260', '2024-06-09', @I, 4, 0)",
            ("@D", dist), ("@N", "260b Dist " + tag), ("@I", item), ("@IN", "260b Item " + tag));
        Run("INSERT INTO FavouriteReport (Id, ReportTitle, Criteria, IsCompanyDashboard, SendMailAs, Format, Action) VALUES (@F, @T, @C, 0, '0', '1', 0);" +
            "INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard) VALUES (@F, '000000000000001', 1);" +
            "INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Alias) VALUES (@C2, @T, 0, 'NewWelcomeFavourite.aspx', @M, '0,120,215', @T);" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@C2, '000000000000001', 0)",
            ("@F", fav), ("@T", "260b Dashboard " + tag), ("@C", "ROW:ITEM COL: WHERE:Sales.DistributorId=\"" + dist + "\" AND Sales.VoucherDate>=\"01-Jan-2024\" AND Sales.VoucherDate<=\"31-Dec-2024\" ORDER:0 DATA:SALE"),
            ("@C2", tile), ("@M", "05." + long.Parse(fav) + ".00"));
        try
        {
            using var browser = await Browser.AdminOnMenu();
            // Reports has no tile of its own for the page, which needs a favourite opened first: the favourite's tile opens it.
            Assert.DoesNotContain("title=\"Favourite Report\"", await browser.Post("MenuBtn-35.000"));
            Assert.Matches("260b Item " + tag + "\\s*</td><td[^>]*>\\s*7(\\.0+)?\\s*</td>", await browser.Open("Menu.aspx?CustID=0&RecentId=&FavoriteId=" + tile + ".000"));
            Assert.Contains("260b Dashboard " + tag, await browser.Open("NewWelcomeFavourite.aspx"));
            await browser.Post("__EVENTTARGET", ("cmbOption", "From Date - To Date"));
            var file = Browser.FileText(await browser.PostForPopupFile("btnGenerate", ("lblFromDt", "01-May-2024"), ("lblToDt", "31-May-2024")));
            Assert.Matches("260b Item " + tag + "\\s*</td><td[^>]*>\\s*3(\\.0+)?\\s*</td>", file);
            Assert.Contains("Invalid Date, Enter date in 'dd-MMM-yyyy' format", await browser.Post("btnGenerate", ("lblFromDt", "01-Mai-2024"), ("lblToDt", "31-May-2024")));
        }
        finally
        {
            Run("DELETE FROM ControlAccessRights WHERE ControlId = @C2; DELETE FROM ControlMaster WHERE Id = @C2", ("@C2", tile));
        }
    }
}
