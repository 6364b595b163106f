using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 123: Supplier Link CSV (Imports, 1633: 123_pridaTia's pridaTia.SupplierLinkCSV, the fuller copy of 063's, whose
// SupplierLink import Part063Tests tests). Its copy adds the access check: a user without the right is sent to the menu.
public class Part123Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A supplier code met in a distributor's file and logged with its supplier (SupplierLog) is linked to another supplier
    // through the page's own template; a row naming no such log entry is listed back, and so is the export.
    [Fact]
    public async Task TheImportLinksTheLoggedSupplierCodeAndListsTheUnknownEntry()
    {
        var tag = Random.Shared.Next(100000, 1000000).ToString();
        string dist = NewId(), old = NewId(), supplier = NewId();
        Run("INSERT INTO PSupplier (SupplierId, Supplier) VALUES (@O, 'old'), (@S, @N)", ("@O", old), ("@S", supplier), ("@N", "123 Supplier " + tag));
        var id = Run("INSERT INTO SupplierLog (Code, DistributorId, Name, TargetId) VALUES (@C, @D, 'S', @O); SELECT MAX(Id) FROM SupplierLog WHERE Code = @C", ("@C", "L" + tag), ("@D", dist), ("@O", old)).ToString();
        Run("INSERT INTO Purchases (DistributorId, VoucherNumber, SupplierCode, SupplierId) VALUES (@D, @V, @C, @O)", ("@D", dist), ("@V", "P" + tag), ("@C", "L" + tag), ("@O", old));
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('SupplierLinkCSV.aspx')", await browser.Post("Btn-1633.000"));
        await browser.Open("SupplierLinkCSV.aspx");
        var csv = Encoding.UTF8.GetString(await browser.PostForPopupFile("btnInsertDownload"));
        Assert.Equal("Distributorid,Code,Targetid,UniqueId,TableName", csv.Trim());
        csv += $"{long.Parse(dist)},L{tag},{long.Parse(supplier)},{id},SupplierLog\n{dist},L{tag},{supplier},999999999,SupplierLog\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "log.csv", Encoding.ASCII.GetBytes(csv)));
        Assert.Contains("File Upload Successfully. Below entries Has incorrect Data.", page);
        Assert.Matches("<td>999999999</td><td>SupplierLog</td><td>Entry not exists in Link Table</td>", page);
        Assert.Matches("<span id=\"errLbl\"></span>", page);
        Assert.Equal(supplier, Run("SELECT TargetId FROM SupplierLog WHERE Id = @Id", ("@Id", id)));
        Assert.Equal(supplier, Run("SELECT SupplierId FROM Purchases WHERE VoucherNumber = @V", ("@V", "P" + tag)));
        var sheet = Browser.FileText(await browser.PostForPopupFile("btnExportExcel"));
        Assert.Contains("Entry not exists in Link Table", sheet);
        Assert.DoesNotContain("L" + tag + "</td><td>" + long.Parse(supplier), sheet);
    }

    [Fact]
    public async Task AUserWithoutTheRightIsSentToTheMenu()
    {
        string id = NewId(), login = "u123" + id.Substring(9);
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@I, @L, @L, '" + Db.Pw + "', 2, 1, 0)", ("@I", id), ("@L", login));
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
        await browser.Open("SupplierLinkCSV.aspx");
        Assert.EndsWith("/Menu.aspx", browser.Url.AbsolutePath);
        Assert.DoesNotContain("btnImportExcel", browser.Html);
    }
}
