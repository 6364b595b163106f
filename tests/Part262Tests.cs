/*
 * Each test seeds a file format of its own, opens the settings popup through SettingsPopup, posts
 * the popup's form, and then checks the page and the rows written. SettingsPopup holds the steps
 * that both tests share. It seeds an area mapped to the admin, a distributor in that area with one
 * settings row, and then walks the master's list to the popup. It returns the still-open browser
 * so that the test can post on the same session. The finally blocks delete only the format row.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 262: Distributor Settings Details (pridaTia.DistributorSettingsDetails), the popup that 192's Distributor Settings
// Master opens from a distributor of its list: the distributor's files, their format and order, the columns they give,
// closing stock posting and importing disabled with a remark. No built page makes distributors or their file formats,
// so the tests write them.
public class Part262Tests
{
    const string Admin = "000000000000001";

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // A distributor in an area of the admin's, with its settings, and its popup opened from the master's list.
    static async Task<(Browser Browser, string Dist)> SettingsPopup(string format)
    {
        // The id is zero-padded to 15 digits, and the name takes its last seven: for example,
        // 000000012345678 gives "262 Dist 2345678".
        string dist = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), name = "262 Dist " + dist.Substring(8);
        // The distributor's id doubles as its area id, so the master lists it for the admin. The
        // seeded FileSequence 'PR' leaves DisableImporting unset.
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0); INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p1, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId) VALUES (@p0, @p2, 'E262', @p0);" +
            " INSERT INTO DistributorFileTypeSettings (DistributorId, ModuleType, FileType, Period, DateFormat, FileSequence) VALUES (@p0, 1, 3, 6, 'dd/MM/yyyy', 'PR')", dist, Admin, name);
        var browser = await Browser.AdminOnScreen("10.000", "4071.000", "DistributorSettingsMaster.aspx");
        var page = await browser.Post("btnGo", ("ddlDistributor", dist));
        // The link's postback target sits inside HTML-escaped quotes. If nothing matches, link is
        // empty and the check below fails.
        var link = Regex.Match(page, @"__doPostBack\(&#39;([^&]*lnkDistributor)&#39;").Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("ddlDistributor", dist));
        Assert.Contains("DistributorSettingsDetails.aspx?id=" + dist, page);
        page = await browser.Open("DistributorSettingsDetails.aspx?id=" + dist);
        Assert.Contains("Update : " + name + " (E262)", page);
        // The option appears only because the calling test inserted that format before opening the
        // popup.
        Assert.Contains($"<option value=\"{format}\">262 Format {format}</option>", page);
        return (browser, dist);
    }

    [Fact]
    public async Task SettingsDetailsSavesTheFilesTheirFormatAndImportingDisabled()
    {
        string format = Random.Shared.Next(1000, 32000).ToString();
        Sql("INSERT INTO IMP_FileFormatMaster (FileFormatId, Name, IsDefault) VALUES (@p0, @p1, 0)", format, "262 Format " + format);
        try
        {
            var (browser, dist) = await SettingsPopup(format);
            // A deconstructed tuple can't take using directly, so the discard disposes the browser
            // when the try block ends.
            using var _ = browser;
            // A brand added in the session (004's AddNew), and the popup opened again from the list's link.
            await browser.Open("AddNew.aspx?Group=BRAND&ID=");
            await browser.Post("btAdd", ("txtName", "262 Brand " + dist), ("txtAlias", "262B" + dist.Substring(9)), ("txtErpCode", ""));
            await browser.Open("DistributorSettingsDetails.aspx?id=" + dist);
            // Only chklFiles$0 and $2 are checked. The first assertion below expects them to be
            // saved as the sequence PRODUCT,SALE with a count of 2.
            var page = await browser.Post("btnUpdate", ("ddlModuleType", "1"), ("ddlFileType", "3"), ("ddlFileExtension", "19"), ("ddlPeriod", "8"),
                ("ddlQtyType", "22"), ("txtDateFormat", "dd-MM-yyyy"), ("rbtlNamingConv", "2"), ("chklFiles$0", "PR"), ("chklFiles$2", "IN"),
                ("ddlFileFormatType", format), ("chkIsPostClosingStock", "on"), ("ChkDisableImporting", "on"),
                ("txtRemarksReasonforDisableImporting", "Stopped for the 262 audit"));
            // On a successful save, the popup answers with a script that closes its window.
            Assert.Contains("self.window.close()", page);
            Assert.Equal("PRODUCT,SALE|2|19|8|" + format + "|1|dd-MM-yyyy", Sql("SELECT FileSequence + '|' + CAST(NoOfFiles AS varchar) + '|' + CAST(FileExtension AS varchar) + '|' + CAST(Period AS varchar) + '|' + CAST(FileFormatId AS varchar) + '|' + CAST(DisableImporting AS varchar) + '|' + DateFormat FROM DistributorFileTypeSettings WHERE DistributorId = @p0", dist));
            // This table's DistributorId is compared as an int. Any 15-digit id made here fits,
            // since it came from an int.
            Assert.Equal("Stopped for the 262 audit", Sql("SELECT Remark FROM DistributorImportingDisable_Log WHERE DistributorId = @p0 AND DisableStatus = 1", int.Parse(dist)));
            // Ticking chkIsPostClosingStock is expected to add exactly one
            // ClosingStockDistributors row for the distributor.
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ClosingStockDistributors WHERE Distributorid = @p0", dist)));
        }
        finally
        {
            Sql("DELETE FROM IMP_FileFormatMaster WHERE FileFormatId = @p0", format);
        }
    }

    [Fact]
    public async Task SettingsDetailsRefusesAShortRemarkWhenImportingIsDisabled()
    {
        string format = Random.Shared.Next(1000, 32000).ToString();
        Sql("INSERT INTO IMP_FileFormatMaster (FileFormatId, Name, IsDefault) VALUES (@p0, @p1, 0)", format, "262 Format " + format);
        try
        {
            var (browser, dist) = await SettingsPopup(format);
            using var _ = browser;
            // "Audit" is five characters, below the ten that the popup requires.
            var page = await browser.Post("btnUpdate", ("ddlModuleType", "1"), ("rbtlNamingConv", "2"), ("chklFiles$0", "PR"), ("ChkDisableImporting", "on"),
                ("txtRemarksReasonforDisableImporting", "Audit"));
            Assert.Contains("Remark minimum length is >= 10 characters", page);
            // After the refused save, DisableImporting is still NULL, as it was seeded.
            Assert.Equal(DBNull.Value, Sql("SELECT DisableImporting FROM DistributorFileTypeSettings WHERE DistributorId = @p0", dist));
        }
        finally
        {
            Sql("DELETE FROM IMP_FileFormatMaster WHERE FileFormatId = @p0", format);
        }
    }
}
