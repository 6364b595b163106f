/*
 * Checks four admin pages, each against rows that its test writes first, or a JSON file in the
 * dashboard's case. The organization level and supplier group tests post search buttons and assert
 * on the grid. The scheme dashboard test ticks a scheme, saves, and reopens the page to find it
 * still ticked. The column sequence test opens popups through Popup in one session, moves a column
 * up and reads the new sequence back from the database.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 181: Organization Level (Masters 3880: a division's organisation tree, its staff found by parent, level and name),
// Supplier Group (Masters 3881: the SUPPLIERGROUP rows of SUBGROUPMASTER, found, exported and opened in AddNew), Scheme
// Dashboard (Transactions 3882: the claims service's schemes, stubs/proclaimz, ticked for the dashboard) and Column
// Sequence (the column order popup of 324's SelsalixTemplateColumnDetails, opened from 149's Template Details). No page
// in the build makes these rows or schemes, so the tests write their own.
public class Part181Tests
{
    /// <summary>
    /// Runs SQL with positional values and returns the single value where a test reads one.
    /// </summary>
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// Opens the given page as admin from the menu group and tile; the caller disposes it.
    /// </summary>
    static Task<Browser> OnTile(string group, string tile, string url) => Browser.AdminOnScreen(group, tile, url);

    [Fact]
    public async Task OrganizationLevelFindsTheDivisionsStaffOfTheLevelAndName()
    {
        // div is left unpadded; tag uses the last six characters of head's 15-character id.
        string div = Random.Shared.Next(1000000, int.MaxValue).ToString(), head = NewId(), rep = NewId(), other = NewId(), tag = "181 " + head.Substring(9);
        string top = NewId(), low = NewId();
        Run("INSERT INTO OrganizationLevel (Id, Name) VALUES (@p0, @p1)", div, tag + " Division");
        Run("INSERT INTO OrganizationLevelMaster (Id, OLID, LevelName, SequenceNo) VALUES (@p0, @p2, @p3, 1), (@p1, @p2, @p4, 2)", top, low, div, tag + " Head", tag + " Rep");
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@p0, @p3, @p0, 'x', 1, 1), (@p1, @p4, @p1, 'x', 1, 1), (@p2, @p5, @p2, 'x', 1, 1)",
            head, rep, other, tag + " Boss", tag + " Ravi", tag + " Rahul");
        // head is its own parent; rep is under head at the Rep level, while other, named Rahul, is
        // under head at the Head level, so the level 2 search skips him even though his name also
        // starts with R.
        Run("INSERT INTO OrganizationTree (UserId, ParentId, OrgId, DisplayOrder, OLMID) VALUES (@p0, @p0, @p3, 1, @p4), (@p1, @p0, @p3, 2, @p5), (@p2, @p0, @p3, 2, @p4)",
            head, rep, other, div, top, low);

        using var browser = await OnTile("10.000", "3880.000", "OrganizationLevel.aspx");
        Assert.Contains($"<option value=\"{div}\">{tag} Division</option>", browser.Html);
        // Changing the division posts back and fills the parent list with its staff and the level
        // list with its levels, valued by SequenceNo.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDivision"), ("ddlDivision", div));
        Assert.Contains($"<option value=\"{head}\">{tag} Boss</option>", page);
        Assert.Contains($"<option value=\"2\">{tag} Rep</option>", page);
        page = await browser.Post("btnSearch", ("ddlDivision", div), ("ddlParent", head), ("ddlLevel", "2"), ("txtName", tag + " R"));
        // Columns in order: name, parent, division, level name and level sequence.
        Assert.Contains($"<td>{tag} Ravi</td><td>{tag} Boss</td><td>{tag} Division</td><td>{tag} Rep</td><td>2</td>", page);
        Assert.DoesNotContain(tag + " Rahul", page);  // of the Head level
    }

    [Fact]
    public async Task SupplierGroupFindsTheGroupExportsItAndOpensItForEditing()
    {
        // The alias is 181G followed by the id's last six characters.
        string id = NewId(), alias = "181G" + id.Substring(9);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'SUPPLIERGROUP', @p1, @p2)", id, "Group " + alias, alias);
        using var browser = await OnTile("10.000", "3881.000", "SupplierGroup.aspx");
        var page = await browser.Post("btSearch", ("txtSupplierGroup", ""), ("txtAlias", alias));
        Assert.Contains(">Group " + alias + "</a>", page);
        var sheet = Regex.Match(await browser.Post("Export"), @"window\.open \('([^']+)'").Groups[1].Value;  // its script: "window.open ("
        Assert.Contains("Group " + alias, Browser.FileText(await browser.Download(sheet)));
        // The Text button returns the file's bytes directly, read here as UTF-8.
        Assert.Contains("Group " + alias, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Group " + alias).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains("AddNew.aspx?Group=SUPPLIERGROUP&ID=" + id, page);
    }

    [Fact]
    public async Task SchemeDashboardKeepsTheSchemesTickedForTheDashboard()
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString();
        // PROCLAIMZ_DATA names the folder this scheme's JSON file goes into; CreateDirectory makes
        // the folder if it is missing and throws if the variable is unset.
        var folder = Directory.CreateDirectory(Environment.GetEnvironmentVariable("PROCLAIMZ_DATA")).FullName;
        // One scheme, with its id as a JSON number and empty beneficiary and target lists.
        File.WriteAllText(Path.Combine(folder, id + ".json"), $"{{ \"SchemeId\": {id}, \"SchemeName\": \"181 Scheme {id}\", \"Beneficiaries\": [], \"Targets\": [] }}");

        using var browser = await OnTile("45.000", "3882.000", "SchemeDashboard.aspx");
        // Finds the name of the chkbox checkbox that is followed, before any other input, by the
        // span holding the scheme id; the lazy match keeps it to the nearest such span.
        string Box(string html) => Regex.Match(html, "<input [^>]*name=\"([^\"]+chkbox)\"[^>]*/>(?:(?!<input ).)*?>" + id + "</span>", RegexOptions.Singleline).Groups[1].Value;
        var box = Box(browser.Html);
        Assert.NotEqual("", box);
        Assert.Contains("181 Scheme " + id, browser.Html);
        Assert.Contains("Records updated successfully.", await browser.Post("btnUpdate", (box, "on")));

        var page = await browser.Open("SchemeDashboard.aspx");
        // The checked attribute may come before or after the name attribute; Regex.Escape covers
        // characters such as $ in the control name.
        Assert.Matches("<input [^>]*checked=\"checked\"[^>]*name=\"" + Regex.Escape(Box(page)) + "\"|<input [^>]*name=\"" + Regex.Escape(Box(page)) + "\"[^>]*checked=\"checked\"", page);
    }

    // The popup that a page's button opens (its window.open script), in the same browser session.
    static async Task<string> Popup(Browser browser, string button) =>
        await browser.Open(Regex.Unescape(Regex.Match(await browser.Post(button), @"location\.href='([^']+)'").Groups[1].Value));

    [Fact]
    public async Task ColumnSequenceSavesTheTemplatesColumnsInTheirNewOrder()
    {
        var name = "181 Template " + NewId().Substring(9);  // hidden: 028's import lists every visible insert template
        // SCOPE_IDENTITY returns the new template id as a number; Convert.ToString turns it into
        // the text that is later posted and queried.
        var template = Convert.ToString(Run("INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate) VALUES (@p0, 'Master', 0, 0); SELECT SCOPE_IDENTITY()", name));
        string Column(string column, int sequence)
        {
            // Writes a visible detail column and its validation row, then returns the detail id.
            var detail = Convert.ToString(Run("INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, Sequence, BaseTable, BaseTableColumn, Visible) VALUES (@p0, @p1, @p2, 'HolidayMaster', @p1, 1); SELECT SCOPE_IDENTITY()", template, column, sequence));
            Run("INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, IsCompulsory, ColumnWidth) VALUES (@p0, 0, '50')", detail);
            return detail;
        }
        // Remarks starts at sequence 1 and HolidayDate at 2.
        string first = Column("Remarks", 1), second = Column("HolidayDate", 2);

        using var browser = await OnTile("60.000", "3492.000", "SelsalixTemplateDetails.aspx");
        await browser.Open("SelsalixTemplateDetails.aspx?id=" + template);
        // The add-column popup is opened first and must offer Update.
        Assert.Contains("Update", await Popup(browser, "btnAddNewColumn"));
        var page = await Popup(browser, "btnChangeColumnSeq");
        Assert.Matches($"(?s)<option[^>]*value=\"{first}\">Remarks</option>.*<option[^>]*value=\"{second}\">HolidayDate</option>", page);
        // Moving HolidayDate up puts it before Remarks in the list.
        page = await browser.Post("btnRowsUP", ("lstColumnList", second));
        Assert.Matches($"(?s)value=\"{second}\">HolidayDate</option>.*value=\"{first}\">Remarks</option>", page);
        Assert.Contains("window.close();", await browser.Post("btnFinish"));
        // Finish saved the new order, HolidayDate now 1 and Remarks 2, which the query returns as
        // 1|2.
        Assert.Equal("1|2", Run("SELECT CAST(s.Sequence AS varchar) + '|' + CAST(r.Sequence AS varchar) FROM SelsalixTemplateDetails s, SelsalixTemplateDetails r WHERE s.Id = @p0 AND r.Id = @p1", second, first));
    }
}
