/*
 * Tests five screens, each reached through OnTile from its menu group and tile. They cover
 * reordering one level's areas, linking company item codes from an uploaded CSV, finding and
 * exporting a customer segment, showing a customer's brand targets for a year, and choosing a user
 * to delete. Each test writes its rows with fresh random ids. It then posts the form fields a user
 * would send, and checks the HTML, a downloaded file or the database rows the post left. The
 * refusal tests post an empty or out-of-range value and look only for the page's message.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 169: Area Sequence (Masters 3770: the order of a level's areas), Company Item Link CSV (Linking 3771: company
// purchase item codes linked to items from a CSV file, their unlinked purchases moved into CompanyPurchases), Customer
// Segment (Masters 3772: found by name or alias, exported), Customer Target (Transactions 3773: a customer's brand
// targets of a financial year, month by month, with totals) and User Delete (Administration 3774: a user with nobody
// under him, handed on to 014's Delete User Links). No page in the build makes these rows, so the tests write their own.
public class Part169Tests
{
    /// <summary>
    /// The admin's user id, mapped to the test's root area so that the area screen can reach it.
    /// </summary>
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// Pads a 7- to 10-digit random number to 15 characters, so Substring(9) keeps the last six
    /// characters and Substring(8) the last seven.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static Task<Browser> OnTile(string group, string tile, string url) => Browser.AdminOnScreen(group, tile, url);

    [Fact]
    public async Task AreaSequenceSavesTheAreasInTheirNewOrder()
    {
        // The level id is NewId() from its sixth character on, so it is ten characters long. The
        // tag carries root's last six digits.
        string root = NewId(), first = NewId(), second = NewId(), level = NewId().Substring(5), tag = "169 " + root.Substring(9);
        Run("INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES (@p0, @p1, @p2)", level, tag + " Level", 1000 + Random.Shared.Next(1000000));
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, root);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AREA', @p2), (@p1, 'AREA', @p3)", first, second, tag + " North", tag + " South");
        // Both areas sit under root on the test's level, with display orders 1 and 2 giving the
        // starting order North, South.
        Run("INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p2, @p3, 1), (@p1, @p2, @p3, 2)", first, second, root, level);
        // Each area's parent list is root and the area itself, joined by a comma.
        Run("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p2), (@p1, @p3)", first, second, root + "," + first, root + "," + second);

        using var browser = await OnTile("10.000", "3770.000", "AreaSequence.aspx");
        Assert.Contains($"value=\"{level}\">{tag} Level</option>", browser.Html);
        // The __EVENTTARGET field makes the post act as a change of cmbLevel, which loads that
        // level's areas.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbLevel"), ("cmbLevel", level));
        // Each option shows the area's display order in parentheses after its name.
        Assert.Matches($"(?s){tag} North \\(1\\)</option>.*{tag} South \\(2\\)</option>", page);
        // With North selected, btnRowDown moves it below South. btAdd then saves the new order.
        await browser.Post("btnRowDown", ("lbAreaSequence", first));
        page = await browser.Post("btAdd");
        Assert.Matches($"(?s){tag} South \\(1\\)</option>.*{tag} North \\(2\\)</option>", page);
        // Reads South's and North's DisplayOrder in one row. After the swap South is 1 and North
        // is 2, giving "1|2".
        Assert.Equal("1|2", Run("SELECT CAST(s.DisplayOrder AS varchar) + '|' + CAST(n.DisplayOrder AS varchar) FROM AreaTree s, AreaTree n WHERE s.AreaId = @p0 AND n.AreaId = @p1", second, first));
    }

    [Fact]
    public async Task AreaMovedPastTheEndIsRefused()
    {
        using var browser = await OnTile("10.000", "3770.000", "AreaSequence.aspx");
        // A new display order of 100000 is far past the number of areas, so the page refuses it.
        await browser.Open("AreaSequence.aspx?oldDispOrder=1&newDispOrder=100000&areaId=1");
        Assert.Contains("Display order should not greater than the number of Area level Sequences", browser.Html);
    }

    /// <summary>
    /// Joins the lines with CRLF, ends with a CRLF and encodes as ASCII, the bytes sent as the
    /// uploaded file.
    /// </summary>
    static byte[] Csv(params string[] lines) => Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");

    [Fact]
    public async Task CompanyItemLinkCsvLinksTheCodeAndMovesItsPurchases()
    {
        // The code, ERP code and unknown code share the last seven digits of a new id, so they are
        // unique to this run.
        string dist = NewId(), item = NewId(), supplier = NewId(), tag = NewId().Substring(8), code = "C169" + tag, erp = "E169" + tag, unknown = "U169" + tag;
        Run("INSERT INTO PItem (ItemId, Item, BPC) VALUES (@p0, '169 Item', 6)", item);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode) VALUES (@p0, '169 Dist', @p1)", dist, erp);
        // The supplier link maps the supplier code and distributor to the supplier id expected in
        // the moved purchase.
        Run("INSERT INTO SupplierLink (Code, DistributorId, TargetId) VALUES (@p0, @p1, @p2)", "S169" + tag, dist, supplier);
        // The code exists with an empty TargetId, so it is known but not yet linked to an item.
        Run("INSERT INTO CompanyItemLink (Code, Name, TargetId) VALUES (@p0, '169 Code', '')", code);
        Run("INSERT INTO UnlinkedCompanyPurchases (ItemCode, ERPCode, SupplierCode, VoucherNumber, VoucherDate, PurchaseQuantity, FreeQuantity, BottlePerCase) VALUES (@p0, @p1, @p2, 'V169', '2024-05-06', 24, 1, 12)", code, erp, "S169" + tag);

        using var browser = await OnTile("20.000", "3771.000", "CompanyItemLinkCSV.aspx");
        // The page hands out no template: its file is the code and the item it is to be linked to, under a header line.
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "169link.csv", Csv("Code,TargetId", code + "," + item, unknown + "," + item)));
        Assert.Contains("File Upload Successfully. Below entries dose not exists.", page);
        // The double space inside the message is part of the page's text and is matched as it
        // stands.
        Assert.Matches($"<td>{unknown}</td><td>{item}</td><td>\\s*Code not  Exists as CompanyCode in CompanyLink </td>", page);
        Assert.Equal(item, Run("SELECT TargetId FROM CompanyItemLink WHERE Code = @p0", code));
        Assert.Equal($"{dist}|{supplier}|{item}|12", Run("SELECT DistributorId + '|' + SupplierId + '|' + ItemId + '|' + CAST(CAST(PurchaseQuantity AS int) AS varchar) FROM CompanyPurchases WHERE ItemCode = @p0 AND VoucherNumber = 'V169'", code));
        // Once moved into CompanyPurchases, the purchase is no longer in UnlinkedCompanyPurchases.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM UnlinkedCompanyPurchases WHERE ItemCode = @p0", code)));
        var file = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnExportToCSV"));
        // The export holds only the rows that were not applied, under the same header line.
        Assert.Equal($"Code,TargetId\n{unknown},{item}", file.Trim().Replace("\r", ""));
    }

    [Fact]
    public async Task CompanyItemLinkCsvWithoutAFileIsRefused()
    {
        using var browser = await OnTile("20.000", "3771.000", "CompanyItemLinkCSV.aspx");
        // An empty file name and no bytes stand for a post with no file chosen.
        Assert.Contains("Please browse file to import", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
    }

    [Fact]
    public async Task CustomerSegmentFindsTheSegmentAndExportsIt()
    {
        string id = NewId(), alias = "169S" + Random.Shared.Next(100000, 1000000);
        // A customer class row shares the alias, so the search must keep to CUSTOMERSEGMENT rows.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'CUSTOMERSEGMENT', @p1, @p2), (@p3, 'CUSTOMERCLASS', 'Not a segment', @p2)", id, "Segment " + alias, alias, NewId());
        using var browser = await OnTile("10.000", "3772.000", "CustomerSegment.aspx");
        // The name box is left empty, so the segment is found by its alias alone.
        var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", alias));
        Assert.Contains(">Segment " + alias + "</a>", page);
        Assert.DoesNotContain("Not a segment", page);
        // Export answers with a window.open script naming the file, which is then downloaded. Text
        // returns its file straight from the post.
        var file = Regex.Match(await browser.Post("Export"), "window.open\\('([^']*_CustomerSegmentMaster_[^']*)'").Groups[1].Value;
        Assert.Contains("Segment " + alias, Browser.FileText(await browser.Download(file)));
        Assert.Contains("Segment " + alias, Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        // The postback target is taken from the segment's link, where the page writes its quotes
        // as &#39;.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Segment " + alias).Groups[1].Value;
        Assert.Contains("AddNew.aspx?Group=CUSTOMERSEGMENT&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        // Renamed in the popup the link opens, the segment's customers carry its new name and alias.
        string customer = NewId();
        // The customer is written with the segment's old name, so the rename below must reach this
        // row.
        Run("INSERT INTO PCustomer (CustomerId, Party, CustomerSegmentId, CustomerSegment) VALUES (@p0, 'Shop169', @p1, @p2)", customer, id, "Segment " + alias);
        page = await browser.Open("AddNew.aspx?Group=CUSTOMERSEGMENT&ID=" + id);
        // btAdd must not be disabled on the opened popup, or the rename could not be saved.
        Assert.DoesNotMatch("<input[^>]*name=\"btAdd\"[^>]*disabled", page);
        await browser.Post("btAdd", ("txtName", "Renamed " + alias), ("txtAlias", alias + "R"), ("txtErpCode", ""));
        Assert.Equal("Renamed " + alias + "|" + alias + "R", Run("SELECT CustomerSegment + '|' + CustomerSegmentAlias FROM PCustomer WHERE CustomerId = @p0", customer));
    }

    [Fact]
    public async Task CustomerTargetShowsTheBrandsTargetsMonthByMonthWithTheirTotals()
    {
        string customer = NewId(), brand = NewId(), tag = "169 " + customer.Substring(9);
        var today = DateTime.Today;
        // The financial year starts in April: in January to March of year Y it began in Y-1,
        // otherwise in Y. Either way the label reads "Y-1-Y" or "Y-Y+1".
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        string year = start + "-" + (start + 1);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1)", brand, tag + " Brand");
        // SNOP (2): April 120, May 30; AOP (3): June 500, not shown under SNOP.
        foreach (var (month, qty, type) in new[] { (4, 120, 2), (5, 30, 2), (6, 500, 3) })
            Run("INSERT INTO CustomerTarget (CustomerId, BrandId, Year, Month, Quantity, TargetType) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", customer, brand, year, month, qty, type);

        using var browser = await OnTile("45.000", "3773.000", "CustomerTarget.aspx");
        // The current financial year is preselected in the year list.
        Assert.Contains($"<option selected=\"selected\" value=\"{year}\">{year}</option>", browser.Html);
        // The customer travels in the hidden field, and type 2 selects the SNOP targets.
        var page = await browser.Post("btGetTarget", ("hdfCustomerid", customer), ("txtCustomerCode", tag + " Customer"), ("cmbYear", year), ("ddlType", "2"));
        Assert.Contains("<td>Apr</td><td>May</td>", page);
        // The brand row shows 120 and 30 with an empty June, because June's 500 is an AOP target.
        // The row's total is 150.
        Assert.Matches($"(?s)>{tag} Brand</a>\\s*</td><td>120</td><td>30</td><td>&nbsp;</td>.*<td>150</td>", page);
        // The Total Target row shows 0 for June where the brand row shows an empty cell.
        Assert.Matches("<td>Total Target</td><td>120</td><td>30</td><td>0</td>", page);

        // The brand's link opens the month-by-month popup on this customer's SNOP targets of the year.
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + tag + " Brand</a>").Groups[1].Value;
        // The form fields are posted again with the link's event target, so the popup opens for
        // the same customer, year and type.
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link), ("hdfCustomerid", customer), ("txtCustomerCode", tag + " Customer"), ("cmbYear", year), ("ddlType", "2"));
        // The popup address is read from the script that sets mywin.location.href, and
        // Regex.Unescape undoes its escaped characters.
        var popup = Regex.Unescape(Regex.Match(page, "mywin.location.href='([^']+)'").Groups[1].Value);
        // Either attribute order is accepted for April's box holding 120.
        Assert.Matches("value=\"120\"[^>]*name=\"txtApr\"|name=\"txtApr\"[^>]*value=\"120\"", await browser.Open(popup));
    }

    [Fact]
    public async Task CustomerTargetWithoutACustomerIsRefused()
    {
        using var browser = await OnTile("45.000", "3773.000", "CustomerTarget.aspx");
        // An empty hidden customer id makes the page ask for a customer.
        Assert.Contains("Please Select ", await browser.Post("btGetTarget", ("hdfCustomerid", "")));
    }

    [Fact]
    public async Task UserDeleteListsUsersWithNobodyUnderThemAndHandsOnToDeleteUserLinks()
    {
        string user = NewId(), boss = NewId(), under = NewId(), tag = "169 " + user.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Type) VALUES (@p0, @p3, 2), (@p1, @p4, 2), (@p2, @p5, 2)", user, boss, under, tag + " Salesman", tag + " Boss", tag + " Under");
        // The test user and Under both have Boss as parent, so only Boss has someone under him and
        // is left off the list.
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1), (@p2, @p1)", user, boss, under);
        using var browser = await OnTile("60.000", "3774.000", "frmUserDelete.aspx");
        Assert.Contains($"<option value=\"{user}\">{tag} Salesman</option>", browser.Html);
        Assert.DoesNotContain(tag + " Boss", browser.Html);
        await browser.Post("btnNext", ("ddlUserDelete", user));
        Assert.Equal("/frmUserDeleteLinks.aspx", browser.Url.AbsolutePath);
        // After btnNext leads to frmUserDeleteLinks, the user's UserMaster row is already gone.
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE Id = @p0", user)));
    }
}
