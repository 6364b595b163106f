/*
 * Exercises two screens: Asset Details in add mode, with the classification popup that feeds it,
 * and the Sales Additional Details Update popup. Each test writes its own lookup or voucher rows,
 * then logs in as admin and reaches its screen through a menu group and tile. The asset test moves
 * from the details page to the popup and back to the saved page state, then adds the asset and
 * reads back AssetMaster, AssetTransaction and AssetDetails. The other two tests check refusals.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 087: Asset Details (193's pridaTia.AssetDetails, the fuller copy; Masters, in add mode; the asset type's classifications are filled in 069's AssetConfiguration
// popup), Sales Additional Details Update (the popup that 113's SalesAdditionalDetailsUpdate, Transactions, opens from
// each voucher); its Selraren Order Booked is a copy of 253's (Part253Tests). No built page makes asset lookups or vouchers,
// so the tests write theirs to the database stand-in.
public class Part087Tests
{
    /// <summary>
    /// Fifteen-digit zero-padded id from a random number of at least 1000000.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Group and screen are the menu codes, e.g. "10.000" and "1870.000"; the tile's answer must
    /// hold the go('url') script before the page is opened directly, and AreaLevels.Restore runs
    /// first on each call.
    /// </summary>
    static async Task<Browser> FromTheMenu(string group, string screen, string url)
    {
        AreaLevels.Restore();
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + screen));
        await browser.Open(url);
        return browser;
    }

    [Fact]
    public async Task AssetDetailsAddsTheAssetWithItsPurchaseAndClassification()
    {
        // Substring(7) keeps the last eight digits of the id as this run's tag.
        string tag = NewId().Substring(7), type = NewId(), maker = NewId(), owner = NewId(), status = NewId(), vendor = NewId(), capacity = NewId();
        // @p5 names the manufacturer, ownership, status and vendor alike; the mapping gives the
        // type one int field, '087 Capacity', at sequence 1, which the popup fills.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AssetType', @p4), (@p1, 'AssetManufacturer', @p5), (@p2, 'AssetOwnerShip', @p5), (@p3, 'AssetStatus', @p5);" +
            "INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId, LabelName, DataType, Value, Sequence) VALUES (@p0, @p6, '087 Capacity', 'int', '', 1);" +
            "INSERT INTO AssetVendorMaster (Id, VendorName) VALUES (@p7, @p5)", type, maker, owner, status, "087 Cooler " + tag, "087 " + tag, capacity, vendor);
        using var browser = await FromTheMenu("10.000", "1870.000", "AssetDetails.aspx?id=");
        Assert.Contains($"<option value=\"{vendor}\">087 {tag}</option>", browser.Html);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAssetType"), ("ddlAssetType", type));
        Assert.Contains($"AssetConfiguration.aspx?AssetTypeId={type}&AssetId=", page);
        // Keeps the details page's URL and HTML so that it can be returned to after the popup.
        var (url, details) = (browser.Url, page);
        await browser.Open($"AssetConfiguration.aspx?AssetTypeId={type}&AssetId=");
        // txt0 carries 250 for the type's single classification; the popup's answer clicks
        // ConfirmButton on its opener.
        Assert.Contains("window.opener.document.getElementById('ConfirmButton').click();", await browser.Post("ConfirmButton", ("txt0", "250")));

        // Back restores the saved details page, so the add posts from its state rather than the
        // popup's.
        browser.Back(url, details);
        page = await browser.Post("btnAdd", ("txtAssetName", "087 Cooler " + tag), ("txtAssetNo", "087A" + tag), ("txtAssetAlias", "087C"),
            ("txtAssetSerialNo", "087S" + tag), ("txtInvoiceNo", "087I" + tag), ("txtPurchasedValue", "1500"), ("txtPurchasedDate", "05-Jan-2026"),
            ("txtAssetLifeSpan", "5"), ("ddlAssetType", type), ("ddlAssetManufacturer", maker), ("ddlAssetOwnerShip", owner),
            ("ddlAssetStatus", status), ("ddlVendor", vendor), ("ddlDepreciationType", "000000000000001"));
        Assert.Contains("window.close();", page);
        string asset = Run("SELECT Id FROM AssetMaster WHERE AssetNo = @p0 AND AssetName = @p1 AND AssetType = @p2", "087A" + tag, "087 Cooler " + tag, type).ToString();
        // The value read back must be the decimal 1500, since Assert.Equal compares it with 1500m.
        Assert.Equal(1500m, Run("SELECT PurchasedValue FROM AssetTransaction WHERE AssetID = @p0 AND VendorID = @p1 AND InvoiceNo = @p2", asset, vendor, "087I" + tag));
        // ClassificationValue comes back as the string "250".
        Assert.Equal("250", Run("SELECT ClassificationValue FROM AssetDetails WHERE AssetID = @p0 AND ClassificationID = @p1", asset, capacity));
    }

    [Fact]
    public async Task AssetDetailsWithoutAnAssetTypeIsRefused()
    {
        using var browser = await FromTheMenu("10.000", "1870.000", "AssetDetails.aspx?id=");
        // No ddlAssetType is posted, so the add is refused.
        var page = await browser.Post("btnAdd", ("txtAssetName", "087 No Type"), ("txtAssetAlias", "087N"));
        Assert.Contains("Select Asset type", page);
    }

    [Fact]
    public async Task SalesAdditionalDetailsUpdateShowsTheVoucherAndAsksForASalesRepresentative()
    {
        string distributor = NewId(), item = NewId(), voucher = "087V" + NewId().Substring(8);
        // The voucher's line and a link from its item code to an item name, which the popup shows
        // beside the code.
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, SaleQuantity) VALUES (@p0, @p1, '2026-01-05', @p2, '087IC', 7);" +
            "INSERT INTO ItemLink (DistributorId, TargetId, Code, Name) VALUES (@p0, @p2, '087IC', '087 Item')", distributor, voucher, item);
        using var browser = await FromTheMenu("45.000", "1871.000", "SalesAdditionalDetailsUpdate.aspx");
        // The popup is opened directly with empty CustomerId and SurgeonId.
        var page = await browser.Open($"SalesAdditionalDetailsUpdatePopup.aspx?ID={voucher}&DistributorId={distributor}&CustomerId=&SurgeonId=&Remark=087");
        // The date shows as dd/MMM/yyyy, followed by code, linked name and quantity.
        Assert.Matches("05/Jan/2026</td><td>087IC</td><td>087 Item</td><td>7", page);
        // The representative list is left at its placeholder text.
        page = await browser.Post("btnUpdate", ("txtRemark", "087 remark"), ("ddlSalesRepName", "Select Sales Representative"));
        Assert.Contains("Select Record.", page);
    }
}
