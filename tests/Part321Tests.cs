/*
 * Checks master and linking screens by writing rows through Db.Positional, opening each screen as
 * the administrator with Browser.AdminOnScreen, posting its buttons, and asserting on the returned
 * HTML, exported files or the database. The rows carry random tags and ids, so matches and
 * cleanups pick out only what a test wrote. Tests that insert rows delete them in a finally block,
 * so the cleanup runs even when an assertion fails. The Organisation Tree test needs its steps in
 * order: the division is chosen on Organization Level first, and the tree page is opened through
 * the menu afterwards.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 321, the masters: Distributor Group and Item Size (Masters 5073, 5088: the sub groups of their group found by
// name or alias, opened for editing and exported), MDM Item List (Linking 5079), Query Executer For Settings (where
// 050's Query Executer Login leads the administrator), Evaluation Master (Masters 5077, a page with nothing on it) and
// Organisation Tree (Masters 5086: the division's tree from its top level down, the division chosen on 181's
// Organization Level), each opened from the start, on rows the tests make.
public class Part321Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number from 1000000 up to int.MaxValue - 1, zero-padded on the left to 15
    /// characters: 1234567 becomes "000000001234567".
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The prefix followed by a seven-digit random number, for example "321G" and 4821337 give
    /// "321G4821337". Cleanups use LIKE tag + " %", so every name a test writes must start with the
    /// tag and a space.
    /// </summary>
    static string Tag(string part) => part + Random.Shared.Next(1000000, 9999999);

    [Fact]
    public async Task DistributorGroupFindsTheGroupOpensItAndExportsIt()
    {
        string tag = Tag("321G"), id = Id15();
        // Both rows' names start with the tag and they share one alias. The search is by the tag
        // alone, so the check that " Large" is absent passes only if the search stays within
        // DISTRIBUTORGROUP.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'DISTRIBUTORGROUP', @p1, @p2), (@p3, 'ITEMSIZE', @p4, @p2)",
            id, tag + " Wholesale", tag + "W", Id15(), tag + " Large");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5073.000", "DistributorGroup.aspx");
            var page = await browser.Post("btSearch", ("txtDistributorGroup", tag), ("txtAlias", ""));
            Assert.Contains(">" + tag + " Wholesale</a>", page);
            Assert.DoesNotContain(tag + " Large", page);
            // The export comes back with the post itself, not as a file left in the web folder for a popup.
            var export = Browser.FileText(await browser.PostForFile("Export"));
            Assert.Contains(tag + " Wholesale", export);
            Assert.DoesNotContain("window.open", export);
            Assert.Contains(tag + " Wholesale", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
            // Takes the postback target of the anchor whose text starts with the tag; the page
            // HTML-encodes its apostrophes as &#39;. Posting that target as __EVENTTARGET acts as
            // a click, and the response must lead to AddNew.aspx with the group and this row's id.
            var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
            Assert.Contains("AddNew.aspx?Group=DISTRIBUTORGROUP&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        }
        finally
        {
            // The LIKE pattern removes both inserted rows, the other group's one included.
            Sql("DELETE FROM SubGroupMaster WHERE Name LIKE @p0", tag + " %");
        }
    }

    [Fact]
    public async Task ItemSizeFindsTheSizeByItsAliasAndExportsIt()
    {
        string tag = Tag("321S"), id = Id15();
        // Both rows share the alias searched for, with the name box left empty, so the ITEMSIZE
        // group alone must keep " Retail" out of the results.
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'ITEMSIZE', @p1, @p2), (@p3, 'DISTRIBUTORGROUP', @p4, @p2)",
            id, tag + " Litre", tag + "L", Id15(), tag + " Retail");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5088.000", "frmItemSize.aspx");
            var page = await browser.Post("btnSearch", ("txtName", ""), ("txtAlias", tag + "L"));
            Assert.Contains(">" + tag + " Litre</a>", page);
            Assert.DoesNotContain(tag + " Retail", page);
            Assert.Contains(tag + " Litre", Browser.FileText(await browser.PostForPopupFile("Export")));
            Assert.Contains(tag + " Litre", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
            var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + tag).Groups[1].Value;
            Assert.Contains("AddNew.aspx?Group=ITEMSIZE&ID=" + id, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)));
        }
        finally
        {
            Sql("DELETE FROM SubGroupMaster WHERE Name LIKE @p0", tag + " %");
        }
    }

    [Fact]
    public async Task MdmItemListShowsTheItemsNotYetLinked()
    {
        string tag = Tag("321M"), linked = "MDM" + tag + "L";
        // Only the second MDM item gets a SelsalixItemMDMIntegration row, tied to a random item
        // id. That makes Gin the linked item, which must be missing, and Rum the unlinked one,
        // which must show.
        Sql("INSERT INTO MDMItem (ID, NAME, Volume__c) VALUES (@p0, @p1, '750'), (@p2, @p3, '500');" +
            " INSERT INTO SelsalixItemMDMIntegration (ItemId, MDMID) VALUES (@p4, @p2)",
            "MDM" + tag, tag + " Rum", linked, tag + " Gin", Id15());
        try
        {
            using var browser = await Browser.AdminOnScreen("20.000", "5079.000", "MDMItemList.aspx");
            var page = await browser.Post("btnSelectedRecord");
            Assert.Contains(tag + " Rum", page);
            Assert.DoesNotContain(tag + " Gin", page);
        }
        finally
        {
            Sql("DELETE FROM SelsalixItemMDMIntegration WHERE MDMID = @p0; DELETE FROM MDMItem WHERE ID IN (@p0, @p1)", linked, "MDM" + tag);
        }
    }

    [Fact]
    public async Task QueryExecuterForSettingsShowsTheRowsOfTheQuery()
    {
        string tag = Tag("321Q");
        using var browser = await Browser.AdminOnScreen("60.000", "1503.000", "QueryExecuterUserLogin.aspx");  // 050's log in, which leads to it
        await browser.Post("btnLoginTop", ("txtUserName", "admin"), ("txtPassword", "admin"));
        Assert.EndsWith("/QueryExecuterForSettings.aspx", browser.Url.AbsolutePath);
        // The tag is selected as a literal first column, so the regex finds it as a cell followed
        // by a non-empty cell holding the admin's Name.
        var page = await browser.Post("btnExecute", ("txtQuery", "SELECT '" + tag + "' AS Tag, Name FROM UserMaster WHERE Id = '000000000000001'"));
        Assert.Matches("<td>" + tag + "</td>\\s*<td>[^<]+</td>", page);
    }

    // The query's rows go to the Excel export (the second format, the productivity grid's, of five columns or more), and
    // to the CSV one with a value holding a comma kept in its one column.
    [Fact]
    public async Task QueryExecuterForSettingsExportsTheRowsOfTheQuery()
    {
        string tag = Tag("321X");
        using var browser = await Browser.AdminOnScreen("60.000", "1503.000", "QueryExecuterUserLogin.aspx");
        await browser.Post("btnLoginTop", ("txtUserName", "admin"), ("txtPassword", "admin"));
        // The same tuple is posted with the execute and both exports, so every post carries the
        // query text. Firm's value contains a comma, so the CSV must quote it: tag,"tag, Ltd".
        var query = ("txtQuery", "SELECT '" + tag + "' AS Tag, '" + tag + ", Ltd' AS Firm, 1 AS Week1, 2 AS Week2, 3 AS Week3");
        await browser.Post("btnExecute", query);
        Assert.Contains(tag + ", Ltd", Browser.FileText(await browser.PostForPopupFile("btnExcel", query, ("cmbFormat", "Excel"))));
        Assert.Contains(tag + ",\"" + tag + ", Ltd\"", Encoding.UTF8.GetString(await browser.PostForFile("btnExcel", query, ("cmbFormat", "CSV"))));
    }

    [Fact]
    public async Task EvaluationMasterOpens()
    {
        using var browser = await Browser.AdminOnScreen("10.000", "5077.000", "EvaluationMaster.aspx");
        Assert.Matches("<title>\\s*Evaluation Master\\s*</title>", browser.Html);
    }

    [Fact]
    public async Task OrganisationTreeShowsTheDivisionFromItsTopLevelDown()
    {
        string div = Random.Shared.Next(1000000, int.MaxValue).ToString(), head = Id15(), rep = Id15(), top = Id15(), low = Id15(), tag = Tag("321T");
        // Boss is entered as its own parent and Ravi as Boss's child, with Head at SequenceNo 2
        // and Rep at 1. The regex below expects Retailer, then Boss(Head), then Ravi(Rep), in that
        // order.
        Sql("INSERT INTO OrganizationLevel (Id, Name) VALUES (@p0, @p1);" +
            " INSERT INTO OrganizationLevelMaster (Id, OLID, LevelName, SequenceNo) VALUES (@p2, @p0, 'Head', 2), (@p3, @p0, 'Rep', 1);" +
            " INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p4, @p6, 1, 1), (@p5, @p7, 1, 1);" +
            " INSERT INTO OrganizationTree (UserId, ParentId, OrgId, DisplayOrder, OLMID) VALUES (@p4, @p4, @p0, 2, @p2), (@p5, @p4, @p0, 1, @p3)",
            div, tag + " Division", top, low, head, rep, tag + " Boss", tag + " Ravi");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "3880.000", "OrganizationLevel.aspx");
            // Posting ddlDivision as the event target picks the division on Organization Level.
            // This must come before TreeView is opened, because the tree shows the division chosen
            // there.
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDivision"), ("ddlDivision", div));
            await browser.Open("Menu.aspx");
            await browser.Post("MenuBtn-10.000");
            // TreeView is opened only after the menu button's response names it, following the
            // route a user takes.
            Assert.Contains("go('TreeView.aspx')", await browser.Post("Btn-5086.000"));
            var page = await browser.Open("TreeView.aspx");
            Assert.Matches(">Retailer</a>[\\s\\S]*>" + tag + " Boss\\(Head\\)</a>[\\s\\S]*>" + tag + " Ravi\\(Rep\\)</a>", page);
        }
        finally
        {
            Sql("DELETE FROM OrganizationTree WHERE OrgId = @p0; DELETE FROM UserMaster WHERE Id IN (@p1, @p2); DELETE FROM OrganizationLevelMaster WHERE OLID = @p0; DELETE FROM OrganizationLevel WHERE Id = @p0",
                div, head, rep);
        }
    }

    // Price List Sequence's Update Price List (Masters 5081) re-prices the sales from the price lists of their distributor.
    [Fact]
    public async Task PriceListSequenceUpdatePriceListRepricesTheSales()
    {
        string dist = Id15(), item = Id15();
        int list = Random.Shared.Next(100000000, 999999999);
        // AreaPriceList ties the list to the distributor, and the sale starts at PriceToStockiest
        // 1. After Update Price List the sale must hold 7.25, the list's RatePerUnit for that
        // item.
        Sql("INSERT INTO PriceListMaster (ID, PriceListDescription, Applicability, Sequence) VALUES (@p0, @p1, '1', 1);" +
            " INSERT INTO PriceListDetails (PriceListID, ItemID, RatePerUnit) VALUES (@p0, @p2, 7.25);" +
            " INSERT INTO AreaPriceList (GroupId, SubGroupId, PriceListID, FromDate, ToDate) VALUES ('DISTRIBUTOR', @p3, @p0, '2024-01-01', '1900-01-01');" +
            " INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p3, 'S321', '2024-03-02', @p2, 6, 1)",
            list, Tag("321L"), item, dist);
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "5081.000", "PriceListSequence.aspx");
            Assert.Contains("Update Price List Completed Succesfully.", await browser.Post("btnUpdatePriceList"));
            // Sql returns a boxed database value; Convert.ToDecimal makes it comparable with
            // 7.25m.
            Assert.Equal(7.25m, Convert.ToDecimal(Sql("SELECT PriceToStockiest FROM Sales WHERE DistributorId = @p0", dist)));
        }
        finally
        {
            // The cleanup is keyed on the random distributor id and list number, so it removes
            // only the sale, mapping, details and master this test wrote.
            Sql("DELETE FROM Sales WHERE DistributorId = @p0; DELETE FROM AreaPriceList WHERE SubGroupId = @p0;" +
                " DELETE FROM PriceListDetails WHERE PriceListID = @p1; DELETE FROM PriceListMaster WHERE ID = @p1", dist, list);
        }
    }
}
