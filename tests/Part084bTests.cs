/*
 * Checks a data-quality screen that lists a distributor's sales lines whose item code is unlinked
 * or linked to an item other than the one the line was posted with. The single test writes an area
 * mapping for the admin user id, a distributor in that area, two items, three item links and four
 * sales lines. It then logs in, reaches the screen through a menu group and tile, searches by
 * distributor and downloads the Excel export that the page writes.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 084 (b): Item Link Transaction Mismatch (Linking, DataQCItemLinkTransMismatch.aspx), the data check of a
// distributor's sales lines against its item links. No page in the build makes distributors, links or sales, so the
// test writes its own to the database stand-in.
public class Part084bTests
{
    /// <summary>
    /// The user id the test maps to its root area, so that the new distributor's area sits under
    /// it.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Opens a new connection for each statement and binds every name-value pair; with no
    /// transaction, each insert is committed on its own before the browser reads it.
    /// </summary>
    static void Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Draws from 1000000 up to int.MaxValue - 1 and left-pads with zeros to 15 characters, e.g.
    /// 1234567 gives "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Builds a regex for consecutive cells with any whitespace between them; values are escaped,
    /// so "7.000" matches its dot literally. Cells("C2", "2") gives
    /// &lt;td&gt;C2&lt;/td&gt;\s*&lt;td&gt;2&lt;/td&gt;.
    /// </summary>
    static string Cells(params string[] values) => string.Join("\\s*", Array.ConvertAll(values, v => "<td>" + Regex.Escape(v) + "</td>"));

    [Fact]
    public async Task SearchListsTheSalesLinesWhoseItemCodeIsUnlinkedOrLinkedElsewhere()
    {
        // Substring(9) keeps the last six digits, marking this run's names.
        string tag = "P084b " + NewId().Substring(9), root = NewId(), area = NewId(), dist = NewId(), soap = NewId(), oil = NewId();
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @R)", ("@U", Admin), ("@R", root));
        // AreaParentId holds the chain "root,area,", which places the area under the mapped root.
        Run("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @A, @P)", ("@A", area), ("@P", root + "," + area + ","));
        Run("INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, AreaId, IsActive) VALUES (@D, @N, 'E84', @A, 1)", ("@D", dist), ("@N", tag + " Dist"), ("@A", area));
        Run("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @N, 1)", ("@I", soap), ("@N", tag + " Soap"));
        Run("INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @N, 1)", ("@I", oil), ("@N", tag + " Oil"));
        // C1 is linked to the item its lines were posted with; C2 now to another item; C3 not at all.
        foreach (var (code, name, target) in new[] { ("C1", "Bath Soap", soap), ("C2", "Hair Oil", oil), ("C3", "Cream", "") })
            Run("INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@D, @C, @N, @T)", ("@D", dist), ("@C", code), ("@N", name), ("@T", target));
        // Every line is posted with the soap item: C1's line matches its link, C2's two lines (3
        // and 4) are now linked to oil, and C3's one line has no target.
        foreach (var (code, qty) in new[] { ("C1", 5), ("C2", 3), ("C2", 4), ("C3", 2) })
            Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, SaleQuantity) VALUES (@D, 'V1', '2024-01-05', @I, @C, @Q)",
                ("@D", dist), ("@I", soap), ("@C", code), ("@Q", qty));

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-20.000");
        Assert.Contains("go('DataQCItemLinkTransMismatch.aspx')", await browser.Post("Btn-1845.000"));
        var page = await browser.Open("DataQCItemLinkTransMismatch.aspx");
        Assert.Contains("Region : ", page);
        Assert.Contains($"<option value=\"{dist}\">{tag} Dist (E84)</option>", page);

        page = await browser.Post("btSearch", ("cmbDistributor", dist));
        // C2's row shows the posted item Soap, the linked item Oil, 2 lines and 3 + 4 = 7.000.
        Assert.Matches(Cells(tag + " Dist", "C2", "Hair Oil", tag + " Soap", tag + " Oil", "2", "7.000"), page);
        // An empty link target shows as &nbsp;; one line of 2.
        Assert.Matches(Cells(tag + " Dist", "C3", "Cream", tag + " Soap", "&nbsp;", "1", "2.000"), page);
        Assert.DoesNotContain("<td>C1</td>", page);

        // Excel opens the sheet that the page wrote, through its link.
        var file = Regex.Match(await browser.Post("btnExcel"), "window.open\\('([^']*_DataQCItemLinkTransMismatch_[^']*)'").Groups[1].Value;
        // The regex picks the sheet's path out of the window.open script; the download is read as
        // UTF-8 text.
        var sheet = System.Text.Encoding.UTF8.GetString(await browser.Download(file));
        Assert.Contains(tag + " Oil", sheet);
        Assert.Contains("Cream", sheet);
    }
}
