/*
 * Tests the Surgeon Details form, opened from Masters tile 1430: a surgeon added, edited and
 * deleted, and a second surgeon with the same ERP code refused. Unlike the other parts, it opens
 * its own SqlConnection for each query and passes named parameters, and it reads results back by
 * ERP code, area and email.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 043: Surgeon Details (Masters menu; SurgeonDetails.aspx?id= adds a surgeon, ?id=N edits or deletes surgeon N),
// a SURGEONMASTER row and the area it names. The test writes its area to the database stand-in.
public class Part043Tests
{
    /// <summary>
    /// The port comes from SQL_PORT, defaulting to 1433; the connection is returned open and the
    /// caller disposes it.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(string sql, params (string Name, object Value)[] values)
    {
        using var conn = Db();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        // The tile opens the form with an empty id, which is the add mode.
        Assert.Contains("go('SurgeonDetails.aspx?id=')", await browser.Post("Btn-1430.000"));
        await browser.Open("SurgeonDetails.aspx?id=");
        return browser;
    }

    [Fact]
    public async Task AddedSurgeonIsEditedAndDeleted()
    {
        // erp is "043E" plus the area id's last seven digits, so it differs between runs.
        string area = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0'), erp = "043E" + area.Substring(8);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@Id, 'AREA', @Name, @Name, '')", ("@Id", area), ("@Name", "043 Area " + area));
        using var browser = await FromTheMenu();
        Assert.Contains("Add: New", browser.Html);
        // A successful save answers with a script that closes the popup window.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "043 Surgeon " + erp), ("txtERPCode", erp),
            ("txtContactNo", "9876543210"), ("txtEmailId", "s043@example.com"), ("txtAreaID", area)));
        // Convert.ToString turns a missing row's null into an empty string, which NotEmpty then
        // rejects.
        var id = Convert.ToString(Run("SELECT Id FROM SurgeonMaster WHERE ERPCode = @Erp AND AreaId = @Area AND EmailId = 's043@example.com'", ("@Erp", erp), ("@Area", area)));
        Assert.NotEmpty(id);

        // Opened on its Id, the form shows the row and its area's name; saved renamed.
        await browser.Open("SurgeonDetails.aspx?id=" + id);
        Assert.Contains("Update : 043 Surgeon " + erp, browser.Html);
        // The area box shows the area's name, not its id.
        Assert.Contains("value=\"043 Area " + area + "\"", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "043 Renamed " + erp)));
        Assert.Equal("043 Renamed " + erp, Run("SELECT SurgeonName FROM SurgeonMaster WHERE Id = @Id", ("@Id", id)));

        await browser.Open("SurgeonDetails.aspx?id=" + id);
        Assert.Contains("self.window.close()", await browser.Post("btnDelete"));
        Assert.Null(Run("SELECT Id FROM SurgeonMaster WHERE Id = @Id", ("@Id", id)));
    }

    [Fact]
    public async Task SameErpCodeIsRefused()
    {
        // Eight hex characters of a new GUID make the ERP code unique to this run.
        var erp = "043D" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using var browser = await FromTheMenu();
        await browser.Post("btnUpdate", ("txtName", "043 First " + erp), ("txtERPCode", erp));
        // The empty id reopens the form in add mode for the second surgeon.
        await browser.Open("SurgeonDetails.aspx?id=");
        Assert.Contains("ERPCode Already Exist", await browser.Post("btnUpdate", ("txtName", "043 Second " + erp), ("txtERPCode", erp)));
        // Only the first surgeon was stored.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM SurgeonMaster WHERE ERPCode = @Erp", ("@Erp", erp))));
    }
}
