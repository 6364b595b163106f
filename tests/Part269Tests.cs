using System;
using System.Threading.Tasks;
using Xunit;

// Part 269: pridaTiat.SelsalixMiniComplianceReport (Reports, 1787), the fuller version of 078's Compliance Report (its
// report is tested in Part078bTests): what it adds, the screen's access check for the user it logs in from the address.
// Part 270: pridaTia.DistributorDivision (Masters, 4142; its searches are tested in Part213aTests): its Excel export.
public class Part269Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task ComplianceReportSendsAUserWithoutItsRightToTheMenu()
    {
        var manager = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive, Login, Password, AreaId) VALUES (@p0, @p1, 1, 1, @p2, '" + Db.Pw + "', 'A1');" +
            "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p3)", manager, "269 Manager " + manager, "m269" + manager, Admin);
        using var browser = await Browser.AdminOnScreen("35.000", "1787.000", "SelsalixMiniComplianceReport.aspx");
        // The address logs the manager in (the admin's right let the page open); he has no right to the screen.
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m269" + manager + "&password=pw");
        Assert.Contains("User Name:269 Manager " + manager, browser.Html);
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m269" + manager + "&password=pw");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        // Given the right, he stays on the report.
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1787, @p0, 0)", manager);
        await browser.Open("SelsalixMiniComplianceReport.aspx?userid=m269" + manager + "&password=pw");
        Assert.EndsWith("/SelsalixMiniComplianceReport.aspx", browser.Url.AbsolutePath);
        Assert.Contains("User Name:269 Manager " + manager, browser.Html);
    }

    [Fact]
    public async Task DistributorDivisionExportsTheSearchedDistributor()
    {
        var tag = "270E" + NewId().Substring(9);
        string area = NewId(), distributor = NewId(), division = NewId();
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0)", area, Admin);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area, ERPCode) VALUES (@p0, @p1, @p2, @p3, @p4)", distributor, tag + " Dealer", area, tag + " Area", tag + "E");
        Run("INSERT INTO PItem (ItemId, DivisionId, Division) VALUES (@p0, @p0, @p1)", division, tag + " Division");
        Run("INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, @p1, @p2)", distributor, division, Admin);
        using var browser = await Browser.AdminOnScreen("10.000", "4142.000", "DistributorDivision.aspx");
        Assert.Contains("<td>" + tag + " Dealer</td>", await browser.Post("btSearch", ("ddlDistributor", distributor), ("ddlOption", "Linked")));
        var file = Browser.FileText(await browser.PostForPopupFile("Export", ("ddlDistributor", distributor), ("ddlOption", "Linked")));
        Assert.Contains(tag + " Dealer", file);
        Assert.Contains(tag + " Division", file);
    }
}
