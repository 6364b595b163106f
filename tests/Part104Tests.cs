/*
 * Tests the supplier add-and-edit form, which is opened through the admin menu. The first test
 * inserts five sub-group rows and picks them on the form. It then checks what the save writes to
 * PSupplier, SupplierMaster and UserMaster, reopens the supplier by its Id and renames it. The
 * second test saves two suppliers with the same alias and checks that the second save is refused
 * and only one row is kept.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 104: Supplier Details (Masters menu; SupplierDetails.aspx?id= adds a supplier, ?id=N edits supplier N, as 170's
// Supplier Master opens it): a supplier's user, master, groups and PSupplier row. The test writes the branch,
// supplier group, type, class and area it chooses to the database stand-in.
public class Part104Tests
{
    /// <summary>
    /// Callers treat the result as a single value, either converting it to a string or number or
    /// comparing it directly.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Next gives 7 to 10 digits, padded to 15 characters; for example, 1234567 becomes
    /// 000000001234567. Substring(8) of any such id keeps its last seven characters, so tags are
    /// always seven long.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The tile's response must contain the go() call for the add form, which is then loaded
    /// directly with an empty id.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('SupplierDetails.aspx?id=')", await browser.Post("Btn-2040.000"));
        await browser.Open("SupplierDetails.aspx?id=");
        return browser;
    }

    [Fact]
    public async Task AddedSupplierGetsItsGroupsAndOpensForEdit()
    {
        // A seven-character tag keeps the names, aliases and ERP codes of this run apart from
        // other runs.
        string tag = NewId().Substring(8), alias = "104A" + tag;
        // The order matters: index i is posted to the matching field below, and group i gets alias
        // "104" + i + tag.
        var groups = new[] { "BRANCH", "SUPPLIERGROUP", "SUPPLIERTYPE", "SUPPLIERCLASS", "AREA" };
        var ids = new string[groups.Length];
        for (int i = 0; i < groups.Length; i++)
        {
            ids[i] = NewId();
            // ERPCode is written as an empty string.
            Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@Id, @Group, @Name, @Alias, '')",
                ("@Id", ids[i]), ("@Group", groups[i]), ("@Name", "104 " + groups[i] + " " + tag), ("@Alias", "104" + i + tag));
        }
        using var browser = await FromTheMenu();
        // An empty id puts the form in add mode.
        Assert.Contains("Add: New", browser.Html);
        // Seeing the new type listed by its id shows that the dropdowns are read from
        // SubGroupMaster when the page loads.
        Assert.Contains($"<option value=\"{ids[2]}\">104 SUPPLIERTYPE {tag}</option>", browser.Html);
        // The area is posted as an id in a text box rather than a dropdown, and a successful save
        // answers with the close-window script.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "104 Supplier " + tag), ("txtAlias", alias),
            ("txtERPCode", "104E" + tag), ("txtContactPerson", "104 Contact"), ("txtGSTNumber", "GST" + tag), ("chkActive", "on"),
            ("ddlBranch", ids[0]), ("ddlSupplierGroup", ids[1]), ("ddlSupplierType", ids[2]), ("ddlSupplierClass", ids[3]), ("txtAreaID", ids[4])));

        // The supplier's PSupplier row takes its groups' names and aliases from SupplierDetails; its user is a supplier (type 5).
        var id = Convert.ToString(Run("SELECT SupplierId FROM PSupplier WHERE SupplierAlias = @Alias AND Supplier = @Name AND IsActive = 1",
            ("@Alias", alias), ("@Name", "104 Supplier " + tag)));
        Assert.Matches("^[0-9]{15}$", id);
        // PSupplier takes names for the branch, group and area, the alias for the type ("1042" +
        // tag, since SUPPLIERTYPE is index 2) and the id for the class.
        Assert.Equal($"104 BRANCH {tag}|104 SUPPLIERGROUP {tag}|1042{tag}|{ids[3]}|104 AREA {tag}",
            Run("SELECT Branch + '|' + SupplierGroup + '|' + SupplierTypeAlias + '|' + SupplierClassId + '|' + Area FROM PSupplier WHERE SupplierId = @Id", ("@Id", id)));
        // The supplier's user is reached through SupplierMaster.UserId and holds the branch and
        // area as ids.
        Assert.Equal($"104 Supplier {tag}|5|GST{tag}|{ids[0]}|{ids[4]}",
            Run("SELECT u.Name + '|' + CAST(u.Type AS varchar) + '|' + u.GSTNumber + '|' + u.BranchId + '|' + u.AreaId FROM UserMaster u JOIN SupplierMaster s ON s.UserId = u.Id WHERE s.Id = @Id AND s.Alias = @Alias",
                ("@Id", id), ("@Alias", alias)));

        // Opened on its Id, as the supplier list does, the form shows the supplier and its area's name; saved renamed.
        await browser.Open("SupplierDetails.aspx?id=" + id);
        Assert.Contains("Update : 104 Supplier " + tag, browser.Html);
        // The area box shows the area's name even though an id was posted.
        Assert.Contains($"value=\"104 AREA {tag}\"", browser.Html);
        Assert.Contains($"<option selected=\"selected\" value=\"{ids[1]}\">", browser.Html);
        // This save posts only the new name.
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "104 Renamed " + tag)));
        Assert.Equal("104 Renamed " + tag, Run("SELECT Supplier FROM PSupplier WHERE SupplierId = @Id", ("@Id", id)));
    }

    [Fact]
    public async Task AliasInUseIsRefused()
    {
        // The "104D" alias is reused by both saves.
        string tag = NewId().Substring(8), alias = "104D" + tag;
        using var browser = await FromTheMenu();
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtName", "104 First " + tag), ("txtAlias", alias), ("txtERPCode", "104F" + tag)));
        // Reopening with an empty id returns the form to add mode for the second supplier.
        await browser.Open("SupplierDetails.aspx?id=");
        Assert.Contains("Alias Already Exist", await browser.Post("btnUpdate", ("txtName", "104 Second " + tag), ("txtAlias", alias), ("txtERPCode", "104S" + tag)));
        // Only the first save's SupplierMaster row carries the alias.
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM SupplierMaster WHERE Alias = @Alias", ("@Alias", alias))));
    }
}
