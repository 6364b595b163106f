using System;
using System.Threading.Tasks;
using Xunit;

// Part 258, its later pages: PartyMasterExcelSheet (Masters 4300), the party master entry workbook for a TSM under the
// admin, with the lookups (branches, areas … of PCustomer) as hidden list columns, saved in WODTarget as <TSM>_<id>.xls;
// RouteOutletMaster (Masters 4301, 293_pridaTia's pridaTia.RouteOutletMaster): the outlets of the routes whose name holds
// the text searched for, each as party_area_licence type_licence number.
public class Part258bTests
{
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static string Id15() => Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();

    [Fact]
    public async Task PartyMasterExcelSheetSavesTheTsmsWorkbookWithItsLookups()
    {
        string tsm = Id15(), cust = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        Sql("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@p0, @p1, @p0, 2, 1);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p2); INSERT INTO TSMHIERARCHY (TSMId) VALUES (@p0);" +
            " INSERT INTO PCustomer (CustomerId, Party, BranchId, Branch) VALUES (@p3, @p1, @p3, @p4)", tsm, "258 TSM " + tag, Admin, cust, "258 Branch " + tag);
        using var browser = await Browser.AdminOnScreen("10.000", "4300.000", "PartyMasterExcelSheet.aspx");
        Assert.Contains("value=\"" + tsm + "\">258 TSM " + tag + "<", browser.Html);
        await browser.Post("btnCreate", ("ddlTSMName", tsm));
        var sheet = Browser.FileText(await browser.Download("WODTarget/258 TSM " + tag + "_" + tsm + ".xls"));
        Assert.Contains("Name: 258 TSM " + tag, sheet);
        Assert.Contains("258 Branch " + tag, sheet);
        Assert.Contains("EXTERNAL PERMANENT VISIBILITY SPACE AVAILABLE", sheet);
    }

    [Fact]
    public async Task RouteOutletMasterFindsTheOutletsOfTheRoutesSearchedFor()
    {
        string cust = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        Sql("INSERT INTO RouteMaster (Name, Active) VALUES (@p0, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, Area, LICENCETYPE, LICENCENO) VALUES (@p1, @p2, 'North', 'CL2', 'L42');" +
            " INSERT INTO RouteOutletMaster (RouteId, OutletId) SELECT Id, @p1 FROM RouteMaster WHERE Name = @p0", "258 Route " + tag, cust, "258 Outlet " + tag);
        using var browser = await Browser.AdminOnScreen("10.000", "4301.000", "RouteOutletMaster.aspx");
        var page = await browser.Post("btSearch", ("txtName", "Route " + tag));
        Assert.Matches("258 Route " + tag + "\\s*</td><td>\\s*258 Outlet " + tag + "_North_CL2_L42\\s*</td>", page);
        Assert.DoesNotContain("258 Outlet " + tag, await browser.Post("btSearch", ("txtName", "Route " + tag + "x")));
    }
}
