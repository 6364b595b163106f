using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 205: Customer Link CSV (Imports, 4102 in Database/Data/ControlMaster.sql): the file is validated first, then its
// valid rows imported. No page in the build makes the links it re-points, so the test writes them.
public class Part205Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A distributor's customer code linked to one customer is re-linked to another through the page's own template; a row
    // naming no such customer is listed back by the validation and not imported. Validating with no file is refused.
    [Fact]
    public async Task TheImportRelinksTheCustomerCodeAndListsTheUnknownCustomer()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), dist = NewId(), old = NewId(), target = NewId();
        Run("INSERT INTO PCustomer (CustomerId, Party) VALUES (@O, 'old'), (@T, @N)", ("@O", old), ("@T", target), ("@N", "205 Customer " + tag));
        var id = Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@D, @C, 'C', @O); SELECT MAX(Id) FROM CustomerLink WHERE Code = @C",
            ("@D", dist), ("@C", "C" + tag), ("@O", old)).ToString();
        using var browser = await Browser.AdminOnScreen("30.000", "4102.000", "CustomerLinkCSV.aspx");
        Assert.Contains("Please select File for Upload", await browser.PostFiles("btnValidateCSV", ("FileUpload1", "", new byte[0])));
        var csv = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnInsertDownload"));
        Assert.Equal("Distributorid,Code,Targetid,GroupId,SubGroupId,UniqueId,TableName", csv.Trim());
        csv += $"{long.Parse(dist)},C{tag},{long.Parse(target)},,,{id},CustomerLink\n{dist},C{tag},999999999,,,{id},CustomerLink\n";
        var page = Regex.Replace(await browser.PostFiles("btnValidateCSV", ("FileUpload1", "205_" + tag + ".csv", Encoding.ASCII.GetBytes(csv))), "\\s+<", "<");
        Assert.Contains("File having some incorrect data. You can import valid data, and export Invalid data.", page);
        Assert.Contains("<td>000000999999999</td><td>&nbsp;</td><td>&nbsp;</td><td>" + id + "</td><td>CustomerLink</td><td>TargetId not exists in Selsalix Master.</td>", page);
        Assert.Equal(old, Run("SELECT TargetId FROM CustomerLink WHERE Id = @Id", ("@Id", id)));
        page = await browser.Post("btnImportExcel");
        Assert.Contains("File Upload Successfully.", page);
        Assert.Contains("<span id=\"errLbl\"></span>", page);
        Assert.Equal(target, Run("SELECT TargetId FROM CustomerLink WHERE Id = @Id", ("@Id", id)));
        // The import marks linking in progress while it runs and clears the mark when done: the linking screens open again.
        Assert.Equal("0", Run("SELECT Name FROM Settings WHERE Id = 'LinkingInProcess'"));
    }
}
