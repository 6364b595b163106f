/*
 * Tests a distributor target grid, an error page and an opening stock entry screen through a
 * scripted browser. Each test first writes its own rows straight into the SalesDB database through
 * Sql, using fresh random ids so that runs do not collide. It then logs in as admin, walks the
 * menu to the screen and checks the returned HTML. Sql and Scalar each open, use and dispose one
 * connection per call, so every row is committed before the browser reads it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 032: Distributor Target (Transactions), a distributor's targets of a financial year brand by brand (the
// TARGETTYPE setting), month by month from the first month of the financial year, with their totals; and
// ErrorMessage, the page that the report viewer (029's Test.aspx) transfers to with a failed query's message.
// No page in the build makes distributors, brands or targets, so the test writes its own to the database stand-in.
public class Part032Tests
{
    /// <summary>
    /// The user id the test maps its area to, so that admin's screens reach the test's distributor.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// A random number of 7 to 10 digits, zero-padded on the left to 15 characters: 1234567 becomes
    /// 000000001234567. Substring(7) keeps its last 8 characters as a short tag for names.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static void Sql(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    [Fact]
    public async Task DistributorTargetShowsTheBrandsTargetsMonthByMonthWithTheirTotals()
    {
        string area = NewId(), dist = NewId(), brand = NewId(), tag = "0032 " + area.Substring(7);
        var today = DateTime.Today;
        // The financial year starts in April. In February 2025, start is 2024 and year is
        // "2024-2025"; in April 2025 it is "2025-2026". The page's preselected year must equal
        // this text.
        int start = today.Month < 4 ? today.Year - 1 : today.Year;
        string year = start + "-" + (start + 1);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, tag + " Area", area + ",");
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", dist, tag + " Dist", area);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'BRAND', @p1)", brand, tag + " Brand");
        // SNOP (2): April 120, May 30; AOP (3): April 500, not shown under SNOP.
        foreach (var (month, qty, type) in new[] { (4, 120, 2), (5, 30, 2), (4, 500, 3) })
            Sql("INSERT INTO DistributorTarget (DistributorId, BrandId, Year, Month, Quantity, Date, TargetType) VALUES (@p0, @p1, @p2, @p3, @p4, GETDATE(), @p5)", dist, brand, year, month, qty, type);

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        // Opens a menu group. The next post must answer a go(...) call for the screen, which
        // proves the menu links to it.
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('DistributorTarget.aspx')", await browser.Post("Btn-1320.000"));
        var page = await browser.Open("DistributorTarget.aspx");
        // The distributor's option may or may not be preselected, so that attribute is optional
        // here; the year's option must be selected.
        Assert.Matches($"<option (selected=\"selected\" )?value=\"{dist}\">{tag} Dist</option>", page);
        Assert.Contains($"<option selected=\"selected\" value=\"{year}\">{year}</option>", page);

        // Type 2 picks the targets of 120 and 30. The 500 of type 3 must land in no cell.
        page = await browser.Post("btGetTarget", ("cmbDistributor", dist), ("cmbYear", year), ("ddlType", "2"));
        Assert.Contains("<td>Brand Name </td><td>Apr</td><td>May</td>", page);
        // The brand row holds April 120, May 30 and an empty cell, and further on its total 150
        // (120 + 30).
        Assert.Matches(@">Target</a>\s*</td>" + Browser.Cells(tag + " Brand", "120", "30", "&nbsp;") + ".*" + Browser.Cells("150"), page);
        // The totals row sums the distributor's brands month by month. This distributor has only
        // the test's brand, so the row repeats 120 and 30.
        Assert.Matches(Browser.Cells("Total Target", "120", "30", "0"), page);
    }

    [Fact]
    public async Task ErrorMessageOpensWithNoMessageWhenNoneWasLeft()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        // Opened directly rather than through a failed report, so no message was left for the
        // label.
        var page = await browser.Open("ErrorMessage.aspx");
        Assert.Contains("<span id=\"lblErrorDetails\"></span>", page);
    }

    // Opening Stock Entry (032's screen, built from 064_pridaTia's copy): a count that is no number on the second row
    // saves none of the rows, the first row's neither, and says so.
    [Fact]
    public async Task OpeningStockEntrySavesNoRowWhenARowsCountIsNoNumber()
    {
        // uom keeps the last 7 characters of a fresh id, and tag keeps the last 8 of the area's
        // id.
        string area = NewId(), dist = NewId(), div = NewId(), uom = NewId().Substring(8), tag = area.Substring(7);
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0)", area);
        Sql("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, area);
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, @p1, @p2)", dist, "032 Dist " + tag, area);
        // Two items of the division, each with BPC 12, give the entry grid two rows.
        foreach (var item in new[] { NewId(), NewId() })
            Sql("INSERT INTO PItem (ItemId, Item, DivisionId, Division, BPC) VALUES (@p0, @p1, @p2, @p3, 12)", item, "032 Item " + item.Substring(7), div, "032 Division " + tag);
        Sql("INSERT INTO UOMMaster (Id, UOMDescription, IsQuantity, ConvToBase) VALUES (@p0, @p1, 1, 'PITEM.BPC')", uom, "032 Case " + tag);
        try
        {
            using var browser = await Browser.AdminOnMenu();
            await browser.Post("MenuBtn-45.000");
            Assert.Contains("go('OpeningStockEntry.aspx')", await browser.Post("Btn-1640.000"));
            await browser.Open("OpeningStockEntry.aspx");
            (string, string)[] form = { ("ddlDistributor", dist), ("ddlDivision", div), ("ddlUOM", uom), ("ddlInvTP", "0"), ("txtOpeningDate", "05/Mar/2024") };
            var page = await browser.Post("btnOk", form);
            // Each grid row has one txtCases box. Their generated names are read from the page so
            // that the update can fill them.
            var boxes = Regex.Matches(page, "name=\"([^\"]*txtCases)\"");
            Assert.Equal(2, boxes.Count);
            // The first row's 3 is valid and the second row's 3x is not. The count below shows
            // that neither row was written, not only the bad one.
            page = await browser.Post("btnUpdate", [.. form, (boxes[0].Groups[1].Value, "3"), (boxes[1].Groups[1].Value, "3x")]);
            Assert.Contains("Update failed; no rows were saved.", page);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OpeningStock WHERE DistributorId = @p0", dist)));
        }
        finally
        {
            // Runs even when an assertion fails. The test's other rows are left in place.
            Sql("DELETE FROM UOMMaster WHERE Id = @p0", uom);
        }
    }

    /// <summary>
    /// Works like Sql but returns the first column of the first row, as ExecuteScalar gives.
    /// </summary>
    static object Scalar(string sql, params object[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }
}
