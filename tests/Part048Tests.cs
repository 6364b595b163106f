using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 048: Shelf Allocation Details (Masters, Database/Data/ControlMaster.sql 1480), the popup that adds a shelf hire
// (SHELFHIRE row), and on ?id=N edits or deletes hire N. An outlet's customer id is padded to 15 digits, and one
// outlet takes one hire a quarter (of PDate's financial quarters). No page in the build lists the hires, so the test
// finds its row in the database stand-in.
public class Part048Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('ShelfAllocationDetails.aspx')", await browser.Post("Btn-1480.000"));
        await browser.Open("ShelfAllocationDetails.aspx");
        return browser;
    }

    [Fact]
    public async Task AddedHireIsEditedAndDeleted()
    {
        var customer = "48" + Random.Shared.Next(100000, 999999);
        var outlet = "048 Outlet " + customer;
        using var browser = await FromTheMenu();
        Assert.Contains("Add: New", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtOutletName", outlet), ("txtSelsalixCode", customer),
            ("txtOwnerName", "048 Owner"), ("txtSRName", "048 Rep"), ("txtFromDt", "12-Aug-2033"), ("txtToDt", "11-Nov-2033"),
            ("txtAmount", "1250.50"), ("txtModeOfSet", "Cheque"), ("txtMailId", "l1.048@example.com")));
        var id = Convert.ToString(Run("SELECT Id FROM ShelfHire WHERE OutletName = @p0 AND CustomerId = @p1 AND FromDate = '2033-08-12' AND ShelfHireAmt = 1250.5",
            outlet, customer.PadLeft(15, '0')));
        Assert.NotEmpty(id);

        // A second hire of the same outlet in that quarter (Jul-Sep) is not saved, and the popup says why.
        await browser.Open("ShelfAllocationDetails.aspx");
        Assert.Contains("Duplicate selsalix code", await browser.Post("btnUpdate", ("txtOutletName", outlet), ("txtSelsalixCode", customer), ("txtFromDt", "20-Sep-2033")));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM ShelfHire WHERE OutletName = @p0", outlet)));

        // Opened on its Id, the form shows the hire; saved with another amount.
        await browser.Open("ShelfAllocationDetails.aspx?id=" + id);
        Assert.Contains("Update : " + outlet, browser.Html);
        Assert.Contains("value=\"" + customer.PadLeft(15, '0') + "\"", browser.Html);
        Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("txtAmount", "990")));
        Assert.Equal(990m, Convert.ToDecimal(Run("SELECT ShelfHireAmt FROM ShelfHire WHERE Id = @p0", id)));

        await browser.Open("ShelfAllocationDetails.aspx?id=" + id);
        Assert.Contains("self.window.close()", await browser.Post("btnDelete"));
        Assert.Null(Run("SELECT Id FROM ShelfHire WHERE Id = @p0", id));
    }

    [Fact]
    public async Task FromDateIsRequired()
    {
        var outlet = "048 NoDate " + Random.Shared.Next(100000, 999999);
        using var browser = await FromTheMenu();
        Assert.Contains("From Date is required", await browser.Post("btnUpdate", ("txtOutletName", outlet), ("txtSelsalixCode", "48123456"), ("txtFromDt", "")));
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM ShelfHire WHERE OutletName = @p0", outlet)));
    }
}
