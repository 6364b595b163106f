/*
 * Drives the PO scheme listing and its details popup: schemes are added, edited, soft-deleted and
 * searched through the screens, and each result is checked both in the HTML and in
 * PurchaseOrderSchemeMaster. Each test names its scheme with a tag from a fresh id and, in
 * finally, removes by that tag along with the distributor and item it made. The listing's URL and
 * HTML are saved so that Browser.Back can return to that state after the popup. Distributor and
 * item ids are stored in the scheme table without their leading zeros, so the tests compare and
 * insert them trimmed.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 286, PO schemes: PO Scheme Listing (Transactions 4750: the purchase-order portal's schemes, stubs/poportal, searched)
// and its popup PO Scheme Details (a scheme added, edited or deleted on the portal, which keeps them in PurchaseOrderSchemeMaster).
public class Part286cTests
{
    /// <summary>
    /// Returns the statement's result, which the tests read as the single value of the last SELECT,
    /// or as null when no row matches.
    /// </summary>
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An active distributor and item for the popup's lists, under the tag.
    static (string Dist, string Item) Lookups(string tag)
    {
        string dist = NewId(), item = NewId();
        // Both inserts go in one batch; the dropdown checks expect these active rows among the
        // popup's options.
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@p0, @p1, 1); INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p2, @p3, 1)",
            dist, tag + " Dist", item, tag + " Item");
        return (dist, item);
    }

    /// <summary>
    /// LIKE tag% also catches the scheme that the edit test renames to tag + " B".
    /// </summary>
    static void Remove(string tag, string dist, string item) =>
        Run("DELETE FROM PurchaseOrderSchemeMaster WHERE SchemeName LIKE @p0; DELETE FROM PDistributor WHERE DistributorId = @p1; DELETE FROM PItem WHERE ItemId = @p2", tag + "%", dist, item);

    [Fact]
    public async Task SchemeAddedInTheDetailsPopupIsFoundByTheListing()
    {
        // Substring(8) keeps the last seven digits of the padded id: 000000001234567 gives
        // 1234567.
        string tag = "POS286 " + NewId().Substring(8);
        var (dist, item) = Lookups(tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4750.000", "PurchaseOrderSchemeListing.aspx");
            var (listing, listingHtml) = (browser.Url, browser.Html);
            Assert.Contains("window.open('PurchaseOrderSchemeDetails.aspx?Id='", listingHtml);
            // An empty Id opens the popup for a new scheme.
            await browser.Open("PurchaseOrderSchemeDetails.aspx?Id=");
            Assert.Contains($"<option value=\"{dist}\">{tag} Dist</option>", browser.Html);
            // The save posts the fields together with the uploaded file, whose name hdnFiles also
            // carries.
            var page = await browser.PostFilesWithValues("btnSave", new[] { ("txtSchemeName", tag), ("cboFromDate", "01-Mar-2026"), ("cboToDate", "31-Mar-2026"), ("cboDistributor", dist),
                ("cboProduct", item), ("txtSchemeRule", "Buy 10"), ("txtSchemeBenefit", "1 free"), ("txtRemarks", "spring"), ("hdnFiles", "terms286.txt") },
                ("btnUploadFile", "terms286.txt", System.Text.Encoding.ASCII.GetBytes("terms of " + tag)));
            // After saving, the popup answers with script that clicks the opener's Go button to
            // refresh the listing.
            Assert.Contains("window.opener.document.getElementById('btnGo').click()", page);
            var id = Run("SELECT Id FROM PurchaseOrderSchemeMaster WHERE SchemeName = @p0", tag);
            Assert.Equal(dist.TrimStart('0') + "|" + item.TrimStart('0'), Run("SELECT DistributorId + '|' + ItemId FROM PurchaseOrderSchemeMaster WHERE Id = @p0", id));

            browser.Back(listing, listingHtml);
            // A search from 15 to 20 March, inside the scheme's 1–31 March, is expected to find
            // it, while April, after it ends, finds nothing.
            page = await browser.Post("btnGo", ("txtSchemeName", tag), ("cboFromDate", "15-Mar-2026"), ("cboToDate", "20-Mar-2026"));
            Assert.Contains($"PurchaseOrderSchemeDetails.aspx?Id={id}'", page);
            // The listing shows dates as dd/MM/yyyy, followed by rule, benefit and remark.
            Assert.Matches($">{tag}</a>\\s*</td><td>01/03/2026</td><td>31/03/2026</td><td>Buy 10</td><td>1 free</td><td>spring</td>", page);
            await browser.Open($"PurchaseOrderSchemeDetails.aspx?Id={id}");  // the scheme's link: its document's
            // The saved document appears as the first download link, linkbtnDownload0, under its
            // uploaded name.
            Assert.Contains("href=\"javascript:__doPostBack(&#39;linkbtnDownload0&#39;,&#39;&#39;)\">terms286.txt</a>", browser.Html);

            browser.Back(listing, listingHtml);
            Assert.Contains("Data not found", await browser.Post("btnGo", ("txtSchemeName", tag), ("cboFromDate", "01-Apr-2026"), ("cboToDate", "30-Apr-2026")));
        }
        finally { Remove(tag, dist, item); }
    }

    [Fact]
    public async Task SchemeIsEditedThenDeletedInTheDetailsPopup()
    {
        string tag = "POS286 " + NewId().Substring(8);
        var (dist, item) = Lookups(tag);
        try
        {
            // The batch sets Id to MAX(Id) + 1, or 1 on an empty table, and its second SELECT
            // returns that MAX as the new scheme's id.
            var id = Run("INSERT INTO PurchaseOrderSchemeMaster (Id, SchemeName, FromDate, ToDate, DistributorId, ItemId, SchemeRule, Benefits, Remark, SupportingDocument, IsDelete) " +
                "SELECT ISNULL(MAX(Id), 0) + 1, @p0, '2026-05-01', '2026-05-31', @p1, @p2, 'Buy 5', '2%', '', '', 0 FROM PurchaseOrderSchemeMaster; SELECT MAX(Id) FROM PurchaseOrderSchemeMaster",
                tag, dist.TrimStart('0'), item.TrimStart('0'));
            using var browser = await Browser.AdminOnScreen("45.000", "4750.000", "PurchaseOrderSchemeListing.aspx");
            await browser.Open($"PurchaseOrderSchemeDetails.aspx?Id={id}");
            Assert.Contains("value=\"01-May-2026\"", browser.Html);
            // The selected item option carries the padded id, though the row holds it trimmed.
            Assert.Contains($"<option selected=\"selected\" value=\"{item}\">", browser.Html);
            // Only the benefit, the name and the two lists are posted; the ToDate check below
            // expects the loaded dates to be kept.
            var page = await browser.Post("btnSave", ("txtSchemeBenefit", "3%"), ("txtSchemeName", tag + " B"), ("cboDistributor", dist), ("cboProduct", item));
            Assert.Contains("Data Updated SuccessFully", page);
            Assert.Equal(tag + " B|3%|2026-05-31", Run("SELECT SchemeName + '|' + Benefits + '|' + CONVERT(varchar(10), ToDate, 120) FROM PurchaseOrderSchemeMaster WHERE Id = @p0", id));

            await browser.Open($"PurchaseOrderSchemeDetails.aspx?Id={id}");
            Assert.Contains("window.opener.document.getElementById('btnGo').click()", await browser.Post("btnDelete", ("cboDistributor", dist), ("cboProduct", item)));
            // Delete only sets IsDelete, so the row remains for the finally to remove.
            Assert.Equal(true, Run("SELECT IsDelete FROM PurchaseOrderSchemeMaster WHERE Id = @p0", id));
        }
        finally { Remove(tag, dist, item); }
    }

    [Fact]
    public async Task SearchFindingNothingNoLongerShowsTheSchemesFoundBefore()
    {
        string tag = "POS286 " + NewId().Substring(8);
        try
        {
            Run("INSERT INTO PurchaseOrderSchemeMaster (Id, SchemeName, FromDate, ToDate, DistributorId, ItemId, SchemeRule, Benefits, Remark, SupportingDocument, IsDelete) " +
                "SELECT ISNULL(MAX(Id), 0) + 1, @p0, '2026-05-01', '2026-05-31', '1', '1', 'Buy 5', '2%', '', '', 0 FROM PurchaseOrderSchemeMaster", tag);
            using var browser = await Browser.AdminOnScreen("45.000", "4750.000", "PurchaseOrderSchemeListing.aspx");
            Assert.Contains($">{tag}</a>", await browser.Post("btnGo", ("txtSchemeName", tag)));
            // The July dates miss the May scheme, so this search must show the message and drop
            // the row the first search found.
            var page = await browser.Post("btnGo", ("txtSchemeName", tag), ("cboFromDate", "01-Jul-2026"), ("cboToDate", "31-Jul-2026"));
            Assert.Contains("Data not found", page);
            Assert.DoesNotContain($">{tag}</a>", page);
        }
        finally { Run("DELETE FROM PurchaseOrderSchemeMaster WHERE SchemeName = @p0", tag); }
    }

    [Fact]
    public async Task SchemeEndingBeforeItStartsIsRefused()
    {
        string tag = "POS286 " + NewId().Substring(8);
        var (dist, item) = Lookups(tag);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4750.000", "PurchaseOrderSchemeListing.aspx");
            await browser.Open("PurchaseOrderSchemeDetails.aspx?Id=");
            var page = await browser.Post("btnSave", ("txtSchemeName", tag), ("cboFromDate", "31-Mar-2026"), ("cboToDate", "01-Mar-2026"), ("cboDistributor", dist),
                ("cboProduct", item), ("txtSchemeRule", "Buy 10"), ("txtSchemeBenefit", "1 free"));
            Assert.Contains("To date should not be less than from date", page);
            // No row under the tag means the refused scheme was not saved.
            Assert.Null(Run("SELECT Id FROM PurchaseOrderSchemeMaster WHERE SchemeName = @p0", tag));
        }
        finally { Remove(tag, dist, item); }
    }
}
