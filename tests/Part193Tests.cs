using System;
using System.Threading.Tasks;
using Xunit;

// Part 193: Asset Details (pridaTia.AssetDetails, Masters 1870, in add mode; the fuller copy of 087's screen): an asset
// with its purchase and depreciation saved, and an asset number already held refused. No built page makes the asset
// lookups (types, makers, ownerships, statuses, vendors), so the test writes them.
public class Part193Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    // The admin on Asset Details with a new asset type (its classification mapped), maker, ownership, status and vendor.
    static async Task<(Browser Browser, (string, string)[] Form)> NewAssetForm(string tag, string number, bool classify = true)
    {
        string type = NewId(), maker = NewId(), owner = NewId(), status = NewId(), vendor = NewId(), capacity = NewId();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AssetType', @p4), (@p1, 'AssetManufacturer', @p5), (@p2, 'AssetOwnerShip', @p5), (@p3, 'AssetStatus', @p5);" +
            "INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId, LabelName, DataType, Value, Sequence) VALUES (@p0, @p6, '193 Capacity', 'int', '', 1);" +
            "INSERT INTO AssetVendorMaster (Id, VendorName) VALUES (@p7, @p5)", type, maker, owner, status, "193 Rack " + tag, "193 " + tag, capacity, vendor);
        var browser = await Browser.AdminOnScreen("10.000", "1870.000", "AssetDetails.aspx?id=");
        Assert.Contains($"<option value=\"{type}\">193 Rack {tag}</option>", browser.Html);
        // Choosing the type opens 069's AssetConfiguration popup, where its classification's value is given.
        if (classify)
        {
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAssetType"), ("ddlAssetType", type));
            var (url, details) = (browser.Url, page);
            await browser.Open($"AssetConfiguration.aspx?AssetTypeId={type}&AssetId=");
            await browser.Post("ConfirmButton", ("txt0", "40"));
            browser.Back(url, details);
        }
        return (browser, new[] { ("txtAssetName", "193 Rack " + tag), ("txtAssetNo", number), ("txtAssetAlias", "193R"),
            ("txtAssetSerialNo", "193S" + tag), ("txtAssetBarCode", "193B" + tag), ("txtInvoiceNo", "193I" + tag), ("txtPurchasedValue", "2400"),
            ("txtPurchasedDate", "10-Feb-2026"), ("txtAssetLifeSpan", "8"), ("txtDepreciationValue", "12.5"), ("ddlAssetType", type),
            ("ddlAssetManufacturer", maker), ("ddlAssetOwnerShip", owner), ("ddlAssetStatus", status), ("ddlVendor", vendor),
            ("ddlDepreciationType", "000000000000001") });
    }

    [Fact]
    public async Task AssetDetailsSavesTheAssetWithItsPurchaseAndDepreciation()
    {
        string tag = NewId().Substring(7);
        var (browser, form) = await NewAssetForm(tag, "193A" + tag);
        Assert.Contains("window.close();", await browser.Post("btnAdd", form));
        Assert.Equal(12.5m, Convert.ToDecimal(Run("SELECT DepreciationValue FROM AssetMaster WHERE AssetNo = @p0 AND AssetBarCodeNo = @p1 AND AssetLifeSpan = 8", "193A" + tag, "193B" + tag)));
        Assert.Equal(2400m, Convert.ToDecimal(Run("SELECT t.PurchasedValue FROM AssetTransaction t JOIN AssetMaster m ON m.Id = t.AssetID WHERE m.AssetNo = @p0 AND t.InvoiceNo = @p1", "193A" + tag, "193I" + tag)));
    }

    [Fact]
    public async Task AnAssetNumberAlreadyHeldIsRefused()
    {
        string tag = NewId().Substring(7);
        Run("INSERT INTO AssetMaster (Id, AssetNo, AssetName) VALUES (@p0, @p1, '193 Old')", NewId(), "193D" + tag);
        var (browser, form) = await NewAssetForm(tag, "193D" + tag);
        Assert.Contains("Asset No is already present", await browser.Post("btnAdd", form));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM AssetMaster WHERE AssetNo = @p0", "193D" + tag)));
    }

    // An asset added without opening its type's classification popup is saved all the same.
    [Fact]
    public async Task AnAssetAddedWithoutItsClassificationsIsSaved()
    {
        string tag = NewId().Substring(7);
        var (browser, form) = await NewAssetForm(tag, "193W" + tag, classify: false);
        Assert.Contains("window.close();", await browser.Post("btnAdd", form));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM AssetMaster WHERE AssetNo = @p0", "193W" + tag)));
    }

    // Editing an asset, a serial number that another asset holds is refused, and the asset keeps its own.
    [Fact]
    public async Task AnotherAssetsSerialNumberIsRefusedOnUpdate()
    {
        string tag = NewId().Substring(7);
        var (browser, form) = await NewAssetForm(tag, "193U" + tag);
        Assert.Contains("window.close();", await browser.Post("btnAdd", form));
        string id = Run("SELECT Id FROM AssetMaster WHERE AssetNo = @p0", "193U" + tag).ToString();
        Run("INSERT INTO AssetMaster (Id, AssetNo, AssetName, AssetSerialNo) VALUES (@p0, @p1, '193 Other', @p2)", NewId(), "193O" + tag, "193T" + tag);
        await browser.Open("AssetDetails.aspx?id=" + id);
        var edited = Array.ConvertAll(form, f => f.Item1 == "txtAssetSerialNo" ? (f.Item1, "193T" + tag) : f);
        Assert.Contains("Asset Serial No is already present", await browser.Post("btnAdd", edited));
        Assert.Equal("193S" + tag, Run("SELECT AssetSerialNo FROM AssetMaster WHERE Id = @p0", id));
    }

    // Editing an asset with its life span left empty saves the other changes.
    [Fact]
    public async Task AnAssetEditedWithAnEmptyLifeSpanIsSaved()
    {
        string tag = NewId().Substring(7);
        var (browser, form) = await NewAssetForm(tag, "193L" + tag);
        Assert.Contains("window.close();", await browser.Post("btnAdd", form));
        string id = Run("SELECT Id FROM AssetMaster WHERE AssetNo = @p0", "193L" + tag).ToString();
        await browser.Open("AssetDetails.aspx?id=" + id);
        var edited = Array.ConvertAll(form, f => f.Item1 == "txtAssetLifeSpan" ? (f.Item1, "") : f.Item1 == "txtAssetName" ? (f.Item1, "193 Shelf " + tag) : f);
        await browser.Post("btnAdd", edited);
        Assert.Equal("193 Shelf " + tag, Run("SELECT AssetName FROM AssetMaster WHERE Id = @p0", id));
    }
}
