/*
 * Writes an area mapped to the Admin user id, a scheme in it and its slabs, then drives Scheme
 * Defination. The ddlSchemeArea postback must come first, because it fills the scheme names that
 * btnSchemeDefine and the exports are posted with. The first test checks the laid-out definition
 * and the Excel export, and the second checks that the PDF export is refused before a definition
 * and produced after one.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 245: Scheme Defination (Transactions 4261): a scheme of the admin's area chosen by the name before its ';',
// laid out by prSchemeDefination (name, area, dates, then its slabs side by side), with the Excel export. The area,
// scheme and slabs are made here.
public class Part245Tests
{
    const string Admin = "000000000000001";
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task TheDefinationShowsTheChosenSchemesSlabs()
    {
        // tag has 7 digits. Padded with leading zeros it becomes the 15-character area id, and it
        // also goes into the names.
        string tag = Random.Shared.Next(1000000, 9999999).ToString(), area = tag.PadLeft(15, '0'), name = "245 Sch " + tag;
        // Scheme ids fall in 24500000–24599999, apart from the second test's 24600000 range, so
        // the two tests' schemes cannot share an id.
        int scheme = 24500000 + Random.Shared.Next(100000);
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p2);" +
            " INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, SchemeArea) VALUES (@p3, @p4, '2024-03-01', '2024-03-31', @p0);" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, DiscountType, DiscountRate) VALUES (@p3, 1, 10, 'P', 2), (@p3, 2, 50, 'P', 4.5)",
            area, Admin, "245 Area " + tag, scheme, name + ";North");

        using var browser = await Browser.AdminOnScreen("45.000", "4261.000", "SchemeDefination.aspx");
        Assert.Contains("Please Select valid Scheme.", await browser.Post("btnSchemeDefine"));
        var names = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSchemeArea"), ("ddlSchemeArea", area));
        // The dropdown lists the stored name "245 Sch <tag>;North" only up to its ';'.
        Assert.Contains("<option value=\"" + name + "\">" + name + "</option>", names);
        var page = await browser.Post("btnSchemeDefine", ("ddlSchemeArea", area), ("ddlSchemeName", name));
        // The table still shows the full stored name, including ";North".
        Assert.Contains(name + ";North</td>", page);
        Assert.Contains(">245 Area " + tag + "</td>", page);
        // Slab 2 lays out its lifting quantity 50 as 50.00 and its rate 4.5 as 4.50, next to its
        // type P.
        Assert.Contains("<td align='left'>Slab 2</td><td align='left'>50.00</td><td align='left'>P</td><td align='left'>4.50</td>", page);
        Assert.Contains("Slab 2", Browser.FileText(await browser.PostForPopupFile("ExportToExcel", ("ddlSchemeArea", area), ("ddlSchemeName", name))));
    }

    [Fact]
    public async Task ThePdfIsRefusedBeforeADefinationAndOpensAfterIt()
    {
        string tag = Random.Shared.Next(1000000, 9999999).ToString(), area = tag.PadLeft(15, '0'), name = "245 Pdf " + tag;
        int scheme = 24600000 + Random.Shared.Next(100000);
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p2);" +
            " INSERT INTO SchemeMaster (Id, Name, FromDate, ToDate, SchemeArea) VALUES (@p3, @p4, '2024-03-01', '2024-03-31', @p0);" +
            " INSERT INTO SchemeSlabs (SchemeId, Slab, LiftingQuantity, DiscountType, DiscountRate) VALUES (@p3, 1, 10, 'P', 2)",
            area, Admin, "245 Area " + tag, scheme, name);

        using var browser = await Browser.AdminOnScreen("45.000", "4261.000", "SchemeDefination.aspx");
        // With no scheme defined yet, the PDF export gives the same refusal as defining with
        // nothing chosen.
        Assert.Contains("Please Select valid Scheme.", await browser.Post("ExportToPDF"));
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSchemeArea"), ("ddlSchemeArea", area));
        await browser.Post("btnSchemeDefine", ("ddlSchemeArea", area), ("ddlSchemeName", name));
        // "%PDF" is the signature that every PDF file begins with.
        Assert.StartsWith("%PDF", Browser.FileText(await browser.PostForPopupFile("ExportToPDF", ("ddlSchemeArea", area), ("ddlSchemeName", name))));
    }
}
