using System;
using System.Threading.Tasks;
using Xunit;

// Part 257: Menu.aspx, the start screen (its tiles: StartTests, MenuGroupTests). Here its favourite dashboards: the
// Favourites button of a Selsalix.Master page (213's DashboardCustomerAnalysis, Dashboards 4140) lists them on the menu,
// a favourite's button (FAVOURITEREPORT with its CONTROLMASTER tile, as AddFavouriteReport saves them) runs it and
// shows its table, Generate runs it again on the date period typed in, Export To Excel hands that table out as a file,
// and a date it can't read empties the table.
public class Part257Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    [Fact]
    public async Task FavouriteDashboardOnTheMenuShowsItsTableAndGeneratesForAPeriod()
    {
        string tag = Tag(), dist = Tag().PadLeft(15, '0'), item = Tag().PadLeft(15, '0'), fav = Tag().PadLeft(15, '0');
        int tile = Random.Shared.Next(100000, 99999999);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@D, @N, 1);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, '257', '000000000000001');" +
            "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @IN, 1);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@D, 'V257', '2024-05-02', @I, 3, 0), (@D, 'V257', '2024-06-09', @I, 4, 0)",
            ("@D", dist), ("@N", "257 Dist " + tag), ("@I", item), ("@IN", "257 Item " + tag));
        Run("INSERT INTO FavouriteReport (Id, ReportTitle, Criteria, IsCompanyDashboard, SendMailAs, Format, Action) VALUES (@F, @T, @C, 0, '0', '1', 0);" +
            "INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard) VALUES (@F, '000000000000001', 1);" +
            "INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Alias) VALUES (@C2, @T, 0, 'NewWelcomeFavourite.aspx', @M, '0,120,215', @T);" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@C2, '000000000000001', 0)",
            ("@F", fav), ("@T", "257 Dashboard " + tag), ("@C", "ROW:ITEM COL: WHERE:Sales.DistributorId=\"" + dist + "\" AND Sales.VoucherDate>=\"01-Jan-2024\" AND Sales.VoucherDate<=\"31-Dec-2024\" ORDER:0 DATA:SALE"),
            ("@C2", tile), ("@M", "05." + long.Parse(fav) + ".00"));
        using var browser = await Browser.AdminOnScreen("40.000", "4140.000", "DashboardCustomerAnalysis.aspx");
        Assert.Contains("257 Dashboard " + tag, await browser.Post("ctl00$ImageFav", ("ctl00$ImageFav.x", "1"), ("ctl00$ImageFav.y", "1")));
        var page = await browser.Post("Btn-" + tile + ".000");
        Assert.Contains("FavoriteId=" + tile + ".000", browser.Url.Query);
        Assert.Matches("257 Item " + tag + "\\s*</td><td[^>]*>\\s*7(\\.0+)?\\s*</td>", page);
        page = await browser.Post("btnGenerate", ("txtFromDate", "01-May-2024"), ("txtToDate", "31-May-2024"));
        Assert.Matches("257 Item " + tag + "\\s*</td><td[^>]*>\\s*3(\\.0+)?\\s*</td>", page);
        Assert.Matches("257 Item " + tag + "\\s*</td><td[^>]*>\\s*3(\\.0+)?\\s*</td>", Browser.FileText(await browser.PostForPopupFile("btnExportToExcel")));
        page = await browser.Post("btnGenerate", ("txtFromDate", "01-Mai-2024"), ("txtToDate", "31-May-2024"));
        Assert.Contains("value=\"01-Mai-2024\"", page);
        Assert.DoesNotContain("257 Item " + tag, page);
        // The tile goes again: a larger id than the shipped ones would be what 277's favourites number theirs after.
        Run("DELETE FROM ControlAccessRights WHERE ControlId = @C2; DELETE FROM ControlMaster WHERE Id = @C2", ("@C2", tile));
    }
}
