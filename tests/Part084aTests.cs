using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 084 (SelsalixTemplate): a record entered through a template's form. Choosing a template draws its columns
// as fields, one tab a TabName; Save posts the fields as one row to the page's TemplateData, which checks the row
// against the template's column checks and saves it into the tables the columns name. No page in the build makes
// templates, so the test writes one: holidays (HolidayMaster), its date and its remarks, the remarks compulsory.
public class Part084aTests
{
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params (string Name, object Value)[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    // IsUpdate is left unset: Master Template Importing (028) lists the insert templates (IsUpdate 0) as one choice,
    // and a form posted there with a second one would choose none.
    static readonly Lazy<string> Template = new(() =>
    {
        using var conn = Db();
        var id = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateMaster (TemplateName, TemplateType, Visible, IsUpdate, PostedTablename) VALUES ('084 Holiday Entry', 'Form', 1, NULL, 'HolidayMaster'); SELECT SCOPE_IDENTITY()"));
        Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary, DisplayName, TabName, IsColumnEditable, DataValues) " +
            "VALUES (@T, 'HolidayDate', '', '', '', '', 1, 'HolidayMaster', 'Date', '', 1, 0, 'Holiday Date', 'Holiday', 1, '')", ("@T", id));
        var remarks = Convert.ToString(Run(conn, "INSERT INTO SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence, BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary, DisplayName, TabName, IsColumnEditable, DataValues) " +
            "VALUES (@T, 'Remarks', '', '', '', '', 2, 'HolidayMaster', 'Remarks', '', 1, 0, 'Holiday Remarks', 'Holiday', 1, ''); SELECT SCOPE_IDENTITY()", ("@T", id)));
        Run(conn, "INSERT INTO SelsalixTemplateDetailsValidation (TemplateDetailsId, IsCompulsory) VALUES (@D, 1)", ("@D", remarks));
        return id;
    });

    // The screen from the menu, its template chosen: the form of the template's fields.
    static async Task<Browser> TheForm()
    {
        var id = Template.Value;
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('SelsalixTemplate.aspx')", await browser.Post("Btn-1840.000"));
        Assert.Contains("084 Holiday Entry", await browser.Open("SelsalixTemplate.aspx"));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTemplate"), ("ddlTemplate", id));
        Assert.Contains("id='HolidayDate'", page);
        Assert.Contains("<label>Holiday Remarks</label>", page);
        return browser;
    }

    static Task<string> Save(Browser browser, string date, string remarks) =>
        browser.PostBody("SelsalixTemplate.aspx/TemplateData", "application/json; charset=utf-8",
            "{\"JData\":\"[{\\\"TemplateMasterId\\\":\\\"" + Template.Value + "\\\",\\\"HolidayDate\\\":\\\"" + date + "\\\",\\\"Remarks\\\":\\\"" + remarks + "\\\"}]\"}");

    [Fact]
    public async Task HolidayIsSavedFromTheTemplateForm()
    {
        using var browser = await TheForm();
        Assert.Contains("File Imported Succesfully.", await Save(browser, "15/Jan/2032", "084 Founders Day"));
        using var conn = Db();
        Assert.Equal(new DateTime(2032, 1, 15), Convert.ToDateTime(Run(conn, "SELECT Date FROM HolidayMaster WHERE Remarks = '084 Founders Day'")));
    }

    // A value with a comma is saved whole.
    [Fact]
    public async Task RemarksWithACommaAreSavedWhole()
    {
        using var browser = await TheForm();
        Assert.Contains("File Imported Succesfully.", await Save(browser, "17/Mar/2032", "084 Harvest, Day"));
        using var conn = Db();
        Assert.Equal(new DateTime(2032, 3, 17), Convert.ToDateTime(Run(conn, "SELECT Date FROM HolidayMaster WHERE Remarks = '084 Harvest, Day'")));
    }

    // Another user opening a record's update form (TemplateId and MasterID) meanwhile leaves this user's save an insert.
    [Fact]
    public async Task AnotherUsersUpdateFormLeavesTheSaveAnInsert()
    {
        using var browser = await TheForm();
        using var other = await Browser.AdminOnMenu();
        await other.Open("SelsalixTemplate.aspx?TemplateId=" + Template.Value + "&MasterID=1");
        Assert.Contains("File Imported Succesfully.", await Save(browser, "18/Apr/2032", "084 Spring Day"));
        using var conn = Db();
        Assert.Equal(new DateTime(2032, 4, 18), Convert.ToDateTime(Run(conn, "SELECT Date FROM HolidayMaster WHERE Remarks = '084 Spring Day'")));
    }

    [Fact]
    public async Task BlankCompulsoryFieldIsRefused()
    {
        using var browser = await TheForm();
        var answer = await Save(browser, "16/Feb/2032", "");
        Assert.Contains("Input data is Not valid.", answer);
        using var conn = Db();
        Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM HolidayMaster WHERE Date = '2032-02-16'")));
    }
}
