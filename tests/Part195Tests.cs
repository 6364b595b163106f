using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 195: Resend NOC Link (pridaTia.ResendNOCLink, page resendnoclink.aspx, Transactions 4081): the NOC distributors'
// template it hands out, filled in with a distributor, checked (Validate) and imported into the distributors' tracker
// (Tracker_10); the distributor is then offered for the link and previewed. A download without the template ticked is refused.
public class Part195Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> OnScreen() => Browser.AdminOnScreen("45.000", "4081.000", "resendnoclink.aspx");

    [Fact]
    public async Task TheFilledTemplateIsImportedAndTheDistributorPreviewedForItsLink()
    {
        string ecc = "195" + Random.Shared.Next(1000000, int.MaxValue);
        using var browser = await OnScreen();
        var page = browser.Html;
        string template = Browser.FileText(await browser.PostForFile("btnDownloadTemplate", ("chkNocTemplate", "on")));
        Assert.StartsWith("ECC code,BDI JDE Code,Name of the RDS,", template);
        browser.Back(browser.Url, page);
        // The template's 28 columns: the distributor, its region, business unit, mail and claim type, its claim
        // coordinator and his id, the rest empty, and the action.
        var row = new string[28];
        (row[0], row[2], row[3], row[4], row[5], row[6], row[7], row[8], row[27]) =
            (ecc, "195 Distributor " + ecc, "North", "BU195", "dist195@example.com", "SRA", "195 Coordinator", "195", "INSERT");
        var file = Encoding.UTF8.GetBytes(template.TrimEnd() + "\r\n" + string.Join(",", row) + "\r\n");

        page = await browser.PostFiles("btnValidate", ("fileUpload", "noc195.csv", file));
        Assert.Equal("Validation successful! Found 1 data rows ready for import.", Regex.Match(page, "id=\"lblMessage\"[^>]*>([^<]*)<").Groups[1].Value);
        page = await browser.PostFiles("btnImport");
        Assert.Contains("Import completed successfully! 1 records imported.", page);
        Assert.Equal("195 Distributor " + ecc + "|North|BU195|195 Coordinator", Run("SELECT [Name of the RDS] + '|' + Region + '|' + [Business unit] + '|' + [Claim Coordinator] FROM Tracker_10 WHERE [ECC code] = @p0", ecc));

        Assert.Contains($"<option value=\"{ecc}\">195 Distributor {ecc}</option>", page);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "resendNOC"));  // the Resend NOC Link tab
        page = await browser.PostSelected("btnPreview", "lstChannelPartner", ecc);
        Assert.Matches($"<td>{ecc}</td><td>(&nbsp;)?</td><td>195 Distributor {ecc}</td><td>North</td><td>BU195</td>", page);
    }

    [Fact]
    public async Task ADownloadWithoutTheTemplateTickedIsRefused()
    {
        using var browser = await OnScreen();
        Assert.Contains("Please check the NOC Template checkbox before downloading.", await browser.Post("btnDownloadTemplate"));
    }
}
