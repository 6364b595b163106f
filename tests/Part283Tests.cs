/*
 * Seeds an area under a fresh top area that is mapped to the admin user. The area gets an active
 * distributor, a division with an active item, and verification rows. The first test checks the
 * verified-from date in the list, then that Selected Record picks up a changed date, and that the
 * Excel and text exports hold the division. The second test checks that paging still shows a valid
 * page after rows are deleted. Both tests delete the division and the area mapping at the end.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 283's Distributor Division Verification (pridaTia), opened from the menu (Linking, row 1634, which came with 063's
// copy): the divisions of the user's distributors that are verified, and since when; exported to Excel and text.
public class Part283Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task DistributorDivisionVerificationShowsTheDistributorsVerifiedDivision()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        string top = NewId(), area = NewId(), dist = NewId(), division = NewId(), item = NewId();
        // The area's parent list joins the top id and the area id with a comma, and the admin is
        // mapped to the top, so the distributor in the child area is listed for the admin.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Dist, @Name, @Area, 1);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Div, 'DIVISION', @DivName, @DivName);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId, Division, IsActive) VALUES (@Item, 'I', @Div, @DivName, 1);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated, ValidatedFromDate) VALUES (@Dist, @Div, 1, '2019-06-01')",
            ("@Top", top), ("@Area", area), ("@Dist", dist), ("@Name", "283 Dist " + tag), ("@Div", division), ("@DivName", "283 Division " + tag), ("@Item", item));
        try
        {
            using var browser = await Browser.AdminOnScreen("20.000", "1634.000", "DistributorDivisionVerification.aspx");
            Assert.Contains("283 Dist " + tag, browser.Html);
            Assert.Contains("283 Division " + tag, browser.Html);
            var page = await browser.Post("btnGo", ("ddlDistributor", dist), ("ddlDivision", division));
            Assert.Contains("<td>283 Division " + tag + "</td>", page);
            // The stored 2019-06-01 is shown as 01-Jun-2019.
            Assert.Contains("01-Jun-2019", page);
            // what 175's Distributor Division Verification Details clicks when it has saved: the search run again
            Run("UPDATE DistributorDivisionVerification SET ValidatedFromDate = '2020-03-05' WHERE DistributorId = @Dist", ("@Dist", dist));
            // Selected Record runs the search again with the same fields, so the date changed in
            // the database now shows as 05-Mar-2020.
            page = await browser.Post("btnSelectedRecord", ("ddlDistributor", dist), ("ddlDivision", division));
            Assert.Contains("05-Mar-2020", page);
            // The Excel file comes through a popup, and the text export's bytes are read as UTF-8.
            Assert.Contains("283 Division " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
            Assert.Contains("283 Division " + tag, Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        }
        finally
        {
            // Only the division and the area mapping are deleted; the distributor, item and
            // verification rows stay under their random ids.
            Run("DELETE FROM SubGroupMaster WHERE Id = @Div; DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Div", division), ("@Top", top));
        }
    }

    // 45 verified dates of a distributor's division (20 a page), the list paged to its last page (the third, 5 rows), 20 of
    // them gone and Selected Record pressed: the list shows the new last page (5 rows), not the old page index past the count.
    [Fact]
    public async Task SelectedRecordAfterTheListShrankKeepsAValidPage()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        string top = NewId(), area = NewId(), dist = NewId(), division = NewId();
        var rows = new System.Collections.Generic.List<string>();
        // One row for each year from 1950 to 1994, each dated 1 January.
        for (int n = 0; n < 45; n++) rows.Add($"(@Dist, @Div, 1, '{1950 + n}-01-01')");
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Dist, @Name, @Area, 1);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Div, 'DIVISION', @DivName, @DivName);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId, Division, IsActive) VALUES (@Item, 'I', @Div, @DivName, 1);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated, ValidatedFromDate) VALUES " + string.Join(", ", rows),
            ("@Top", top), ("@Area", area), ("@Dist", dist), ("@Name", "283 Dist " + tag), ("@Div", division), ("@DivName", "283 Division " + tag), ("@Item", NewId()));
        try
        {
            using var browser = await Browser.AdminOnScreen("20.000", "1634.000", "DistributorDivisionVerification.aspx");
            var cell = "<td>283 Division " + tag + "</td>";
            await browser.Post("btnGo", ("ddlDistributor", dist));
            // At 20 rows a page the 45 rows fill pages of 20, 20 and 5, so the last page has 5
            // rows.
            var page = await browser.Post("nav", ("__EVENTTARGET", "dgCenterNav"), ("__EVENTARGUMENT", "LAST"), ("ddlDistributor", dist));
            Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(page, cell).Count);
            // Deletes the years 1975 to 1994, which is 20 rows, and leaves 25 rows on pages of 20
            // and 5. The old third page index now lies past the count, and the list should show
            // the 5 rows of the new last page.
            Run("DELETE FROM DistributorDivisionVerification WHERE DistributorId = @Dist AND ValidatedFromDate >= '1975-01-01'", ("@Dist", dist));
            page = await browser.Post("btnSelectedRecord", ("ddlDistributor", dist));
            Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(page, cell).Count);
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id = @Div; DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Div", division), ("@Top", top));
        }
    }
}
