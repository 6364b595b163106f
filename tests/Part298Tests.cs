using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 298: Contract Details (Masters 4710). No built page makes asset types or their mapping, so the test writes its own.
public class Part298Tests
{
    const string Admin = "000000000000001";

    static void Run(string sql, params object[] values) => Db.Positional(sql, values);

    static object Scalar(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task ContractDetailsAddsTheOutletsContractAndRefusesAMissingAssetType()
    {
        string cust = NewId(), asset = NewId(), tag = "P298 " + cust.Substring(8);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'AssetType', @p1)", asset, tag + " Cooler");
        Run("INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId) VALUES (@p0, @p0)", asset);
        Run("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", cust, tag + " Outlet");
        try
        {
            using var browser = await Browser.AdminOnScreen("10.000", "4710.000", "ContractDetails.aspx");
            Assert.Contains("Add: New Contract", browser.Html);
            Assert.Contains($"<option value=\"{asset}\">{tag} Cooler</option>", browser.Html);
            var values = new[] { ("txtUser", tag + " Outlet"), ("hdfUserId", cust), ("txtFromDate", "2031-04-01"), ("txtToDate", "2032-03-31") };
            Assert.Contains("Please select Asset type", await browser.Post("btnAdd", values));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Contract WHERE CustomerId = @p0", cust)));
            Assert.Contains("window.close()", await browser.Post("btnAdd", ("ddlAssetType", asset)));
            Assert.Equal(new DateTime(2031, 4, 1), Convert.ToDateTime(Scalar("SELECT FromDate FROM Contract WHERE CustomerId = @p0 AND AssetTypeId = @p1", cust, asset)));
            Assert.Equal(new DateTime(2032, 3, 31), Convert.ToDateTime(Scalar("SELECT ToDate FROM Contract WHERE CustomerId = @p0 AND AssetTypeId = @p1", cust, asset)));
        }
        finally
        {
            Run("DELETE FROM Contract WHERE CustomerId = @p0", cust);
            Run("DELETE FROM AssetTypeClassificationMapping WHERE AssetTypeId = @p0", asset);
            Run("DELETE FROM SubGroupMaster WHERE Id = @p0", asset);
        }
    }
}
