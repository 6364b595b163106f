using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 197: Asset Contract Allocation Flow (Transactions, 4090). Its Contract tab lists the approved asset proposals of
// the user's customers that have no contract yet; a row's Add opens the contract's form, whose Add Contract keeps it.
// No page in the build approves proposals, so the test writes the proposal, its outlet and asset type to the database.
public class Part197Tests
{
    const string Admin = "000000000000001";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task ContractTabKeepsTheContractOfAnApprovedProposal()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        string outlet = Id15(), area = Id15(), type = Id15();
        Sql("INSERT INTO AreaLevelMaster (AreaId, City) VALUES (@p0, @p1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, UserId) VALUES (@p2, @p3, @p0, '7');" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p2, '1', @p4);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p5, 'AssetType', @p6, @p6);" +
            " INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId) VALUES (@p5, '1');" +
            " INSERT INTO AssetApprovalMaster (OutletId, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, Type) VALUES (@p2, @p4, '2026-01-05', @p7, 1, 1)",
            area, "197 City " + tag, outlet, "197 Outlet " + tag, Admin, type, "197 Cooler " + tag, "197 wants a cooler " + tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        Assert.Contains("197 Outlet " + tag + " (197 City " + tag + ")", browser.Html);
        var row = Regex.Match(browser.Html, "197 Outlet " + tag + "[\\s\\S]*?name=\"([^\"]+)\\$btnAddContract\"").Groups[1].Value;
        Assert.NotEqual("", row);
        var page = await browser.Post(row + "$btnAddContract");
        Assert.Contains(">197 Cooler " + tag + "</option>", page);
        page = await browser.Post(row + "$btnAdd", (row + "$ddlContractAssetType", type), (row + "$txtContractFromDate", "01-Feb-2026"), (row + "$txtContractToDate", "31-Jan-2027"));
        Assert.DoesNotContain("197 Outlet " + tag, page);
        Assert.Equal(type, Sql("SELECT AssetTypeId FROM Contract WHERE CustomerId = @p0 AND FromDate = '2026-02-01' AND ToDate = '2027-01-31' AND CreatedById = @p1", outlet, Admin));
    }
}
