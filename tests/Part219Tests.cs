/*
 * Opens Supplier Link's popup for a freshly seeded new supplier code and checks what Update and
 * Delete write to that code's SupplierLink row. PopupOfANewCode seeds the area, distributor,
 * unknown supplier, a company supplier and an unlinked code. It then walks the pages the way a
 * user would: it searches for new codes and clicks the code's link button by posting its event
 * target. Finally it pulls the popup URL out of the script that comes back and opens it. Link
 * reads the row back as "TargetId|IsLinkUpdated", with nulls shown as empty and 0, so one string
 * compare checks both columns.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 219: Supplier Link's popup (NewSuppLink.aspx, 219_pridaTia's pridaTia.NewSuppLink), opened from a new supplier
// code of 010's Supplier Link (Linking, 1108): Update links the code to the supplier chosen, Delete sends it back to the
// distributor's unknown supplier, both through PrIMP_BulkUpdate_SupplierLink (the SupplierLink_BulkUpdate setting).
public class Part219Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A distributor in an area of the admin's, with its unknown supplier, its new supplier code, and a supplier of the
    // company: the popup opened from the code in Supplier Link's list of new codes.
    static async Task<(Browser, string Dist, string Code, string Supplier, string Unknown)> PopupOfANewCode()
    {
        // Substring(8) leaves a seven-character tag that is shared by every name and by the code.
        string tag = NewId().Substring(8), root = NewId(), area = NewId(), user = NewId(), dist = NewId(), unknown = NewId(), supplier = NewId(), supplierUser = NewId(), code = "S219" + tag;
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, root);
        // AreaParentId holds the comma-separated chain "root,area,", which places the area under
        // the root just mapped to the admin.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, "219 Area " + tag, root + "," + area + ",");
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive, AreaId) VALUES (@p0, @p1, 3, 1, @p2)", user, "219 Dist " + tag, area);
        Run("INSERT INTO DistributorMaster (Id, Alias, UserId) VALUES (@p0, @p1, @p2)", dist, "219 Dist " + tag, user);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, UserId, AreaId, Area, IsActive, UnkSupplierId) VALUES (@p0, @p1, @p2, @p3, @p4, 1, @p5)", dist, "219 Dist " + tag, user, area, "219 Area " + tag, unknown);
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p0, @p1, 4, 1)", supplierUser, "219 Supplier " + tag);
        Run("INSERT INTO SupplierMaster (Id, UserId) VALUES (@p0, @p1)", supplier, supplierUser);
        Run("INSERT INTO PSupplier (SupplierId, Supplier) VALUES (@p0, @p1)", supplier, "219 Supplier " + tag);
        // TargetId starts NULL, the state in which the search for New codes is expected to list
        // the code.
        Run("INSERT INTO SupplierLink (Code, DistributorId, Name, LicenceType, LicenceNo, TargetId) VALUES (@p0, @p1, @p2, 'DL', @p3, NULL)", code, dist, "219 Code " + tag, "L219" + tag);

        var browser = await Browser.AdminOnScreen("20.000", "1108.000", "SupplierLink.aspx");
        var list = await browser.Post("btSearch", ("cmbDistributor", dist), ("cmbSupplier", "Select Supplier"), ("rbnType", "New"));
        // Finds the __doPostBack call whose anchor text is the code; apostrophes appear as &#39;
        // in the HTML. Group 1 is the control's name ending in Linkbutton1, or empty if the code
        // is not listed.
        var link = Regex.Match(list, "__doPostBack\\(&#39;([^&]*Linkbutton1)&#39;,&#39;&#39;\\)\"[^>]*>" + code + "<").Groups[1].Value;
        var opened = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("cmbDistributor", dist), ("cmbSupplier", "Select Supplier"), ("rbnType", "New"));
        var url = Regex.Match(opened, "mywin\\.location\\.href='([^']*NewSuppLink\\.aspx[^']*)'").Groups[1].Value.Replace("\\u0026", "&");
        var page = await browser.Open(url);
        Assert.Contains(">" + code + "</span>", page);
        Assert.Contains(">219 Code " + tag + "</span>", page);
        // The popup lists the company supplier as an option whose value is the supplier's id.
        Assert.Contains($"<option value=\"{supplier}\">219 Supplier {tag}</option>", page);
        return (browser, dist, code, supplier, unknown);
    }

    static object Link(string dist, string code) =>
        Run("SELECT ISNULL(TargetId, '') + '|' + CAST(ISNULL(IsLinkUpdated, 0) AS varchar(1)) FROM SupplierLink WHERE DistributorId = @p0 AND Code = @p1", dist, code);

    [Fact]
    public async Task UpdateLinksTheCodeToTheSupplierChosen()
    {
        var (browser, dist, code, supplier, _) = await PopupOfANewCode();
        using var _b = browser;
        Assert.Contains("window.opener.location.reload()", await browser.Post("btUpdate", ("cmbSupplierName", supplier)));
        // The chosen supplier's id and an IsLinkUpdated of 1.
        Assert.Equal(supplier + "|1", Link(dist, code));
    }

    [Fact]
    public async Task UpdateWithNoSupplierChosenChangesNothing()
    {
        var (browser, dist, code, _, _) = await PopupOfANewCode();
        using var _b = browser;
        Assert.Contains("window.close()", await browser.Post("btUpdate", ("cmbSupplierName", "Select Supplier")));
        // TargetId is still null and IsLinkUpdated still 0.
        Assert.Equal("|0", Link(dist, code));
    }

    [Fact]
    public async Task DeleteSendsTheCodeBackToTheDistributorsUnknownSupplier()
    {
        var (browser, dist, code, supplier, unknown) = await PopupOfANewCode();
        using var _b = browser;
        // A real supplier is selected, yet the row's TargetId becomes the distributor's
        // UnkSupplierId, not the chosen supplier.
        await browser.Post("btDelete", ("cmbSupplierName", supplier));
        Assert.Equal(unknown + "|1", Link(dist, code));
    }
}
