/*
 * Writes a claim record as JSON into the claims service's pod folder, finds its invoice on POD
 * Master's yet-to-be-uploaded list, and follows its link into PODDetails. One test then uploads a
 * file and saves its types, and the other posts no file and expects a refusal. OpenInvoice serves
 * both tests: it hands back the open browser and the voucher number, and each test disposes the
 * browser. Stored records are read back from PODMaster and PODDetails by that voucher number.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 255: PODDetails, the proof-of-delivery popup that 035's POD Master (Transactions 1354) opens from an invoice that the
// claims service (stubs/proclaimz) lists as yet to be uploaded. The test puts its invoice in the stand-in's data folder.
public class Part255Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    // POD Master lists the invoice; its link (javascript: popup('…'), the address percent- and script-encoded) opens the popup.
    static async Task<(Browser, string)> OpenInvoice()
    {
        // day is a random day from the 10th to the 27th of May 2037, since Next's upper bound of
        // 28 is excluded; the range posted below covers the whole month.
        string tag = Random.Shared.Next(100000, 999999).ToString(), customer = Random.Shared.Next(1000, 9999).ToString(), day = "2037-05-" + Random.Shared.Next(10, 28);
        // The unique key joins the voucher, date, distributor and customer with underscores.
        string key = $"INV_255V{tag}_{day}_{Admin}_{customer}";
        var folder = System.IO.Path.Combine(Environment.GetEnvironmentVariable("PROCLAIMZ_DATA"), "pod");
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, $"255-{tag}.json"),
            $"{{\"UniqueKey\":\"{key}\",\"Type\":1,\"DistributorId\":\"{Admin}\",\"UploadedType\":1,\"VoucherNumber\":\"255V{tag}\",\"VoucherDate\":\"{day}\",\"ClaimFromDate\":\"{day}\",\"Distributor\":\"255 Claim\",\"Customerid\":\"{customer}\",\"CustomerName\":\"255 Shop {tag}\"}}");
        var browser = await Browser.AdminOnScreen("45.000", "1354.000", "PODMaster.aspx");
        var list = await browser.Post("btnGo", ("POD", "rbtnInvoice"), ("Upload", "rbtnYetToBeUploaded"), ("txtFromDate", "01-May-2037"), ("txtToDate", "31-May-2037"));
        // The pattern keeps the space after href= and before the voucher text, as the page writes
        // them.
        var href = Regex.Match(list, "<a href= \"([^\"]*)\"[^>]*> 255V" + tag + "</a>").Groups[1].Value;
        // The layers are undone from the outside in: HTML entities first, then the popup('…')
        // argument is taken, its percent-encoding removed, and last its script escapes.
        var link = Regex.Unescape(Uri.UnescapeDataString(Regex.Match(WebUtility.HtmlDecode(href), "popup\\('(.*)'\\)").Groups[1].Value));
        Assert.StartsWith("PODDetails.aspx?key=", link);
        var page = await browser.Open(link);
        Assert.Contains("255 Shop " + tag, page);
        Assert.Contains("Invoice : 255V" + tag, page);
        return (browser, "255V" + tag);
    }

    [Fact]
    public async Task PODDetailsUploadsTheInvoicesFileAndSavesItsTypes()
    {
        var (browser, voucher) = await OpenInvoice();
        using (browser)
        {
            // chkInvoice is sent along with the file, so the uploaded detail row is flagged as an
            // invoice.
            var page = await browser.PostFilesWithValues("btnUpload", new[] { ("chkInvoice", "on") }, ("fuPODImage", "pod.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 255")));
            Assert.Contains("myFunction1(", page);
            var name = Convert.ToString(Run("SELECT d.DocumentName FROM PODMaster m, PODDetails d WHERE d.PODMasterId = m.Id AND m.DocumentNumber = @p0 AND m.PODType = 'INV' AND d.IsInvoice = 1", voucher));
            // The distributor's id as a number, the document's id, the file's number and the invoice's date name the file.
            Assert.Matches("^1_\\d+_1_203705\\d\\d_pod\\.pdf$", name);

            // Saving with chkInvoice and ChkPOD checked and the other box left out sets IsInvoice
            // and IsPOD and clears IsOther.
            page = await browser.Post("SaveButton", ("chkInvoice", "on"), ("ChkPOD", "on"));
            Assert.Contains("File Successfully Uploaded. Please enter PO number", page);
            // Line breaks are stripped so the lazy .*? can run from the file name's span to the
            // Yes, Yes, No cells.
            Assert.Matches(Regex.Escape(name) + "</span>.*?</td><td>Yes</td><td>Yes</td><td>No</td>", page.Replace("\n", "").Replace("\r", ""));
            // Exactly one detail row for the voucher carries this combination of flags.
            Assert.Equal(1L, Convert.ToInt64(Run("SELECT COUNT(*) FROM PODMaster m, PODDetails d WHERE d.PODMasterId = m.Id AND m.DocumentNumber = @p0 AND d.IsInvoice = 1 AND d.IsPOD = 1 AND d.IsOther = 0", voucher)));
        }
    }

    [Fact]
    public async Task PODDetailsWithoutAFileIsRefused()
    {
        var (browser, voucher) = await OpenInvoice();
        using (browser)
        {
            // With no file posted, nothing is stored, so the voucher has no PODMaster row.
            Assert.Contains("Please Select File and Upload Again", await browser.PostFiles("btnUpload"));
            Assert.Equal(0L, Convert.ToInt64(Run("SELECT COUNT(*) FROM PODMaster WHERE DocumentNumber = @p0", voucher)));
        }
    }
}
