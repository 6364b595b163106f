/*
 * Seeds proposals, outlets, contracts, allocations and assets straight into the database, opens
 * the flow screen as the admin, and drives one tab per test by posting a grid row's buttons.
 * Proposed gives an approved Type 1 proposal with no contract, for the Contract tab tests.
 * Contracted adds that proposal's contract and the outlet's own user, for the allocation,
 * installation and deallocation tests, which add their asset rows themselves. AddOnTab switches
 * tab, presses the tagged outlet's Add and returns the row's control-name prefix that later posts
 * prepend. A random seven-digit tag per test makes the names match only that test's rows.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 197: Asset Contract Allocation Flow (Transactions, 4090). Its Contract tab lists the approved asset proposals of
// the user's customers that have no contract yet; a row's Add opens the contract's form, whose Add Contract keeps it.
// Its Asset Allocation tab allocates free assets to the outlet's user under a contract (AssetAllocation, and PWallBay's
// outlet); Asset Installation keeps the day an allocated asset was installed; Asset DeAllocation takes back the asset of
// an approved deallocation proposal (Type 2) into AssetAllocationHistory.
// No page in the build approves proposals, so the tests write the proposals, outlets, contracts and assets to the database.
public class Part197Tests
{
    /// <summary>
    /// Used as the proposer and division salesman in every seeded proposal, and expected back as
    /// CreatedById on contracts and allocations.
    /// </summary>
    const string Admin = "000000000000001";
    /// <summary>
    /// Builds a 15-character zero-padded random id, so 1234567 becomes 000000001234567.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // An outlet of the admin's with an approved proposal (Type 1) for a new asset type, tagged; no contract yet.
    static (string Outlet, string Type) Proposed(string tag)
    {
        string outlet = Id15(), area = Id15(), type = Id15();
        // @p0 is the area, @p2 the outlet, @p4 Admin and @p5 the asset type. The type's name
        // serves as both Name and Alias, and the type gets a classification mapping before the
        // approved proposal is written.
        Sql("INSERT INTO AreaLevelMaster (AreaId, City) VALUES (@p0, @p1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, UserId) VALUES (@p2, @p3, @p0, '7');" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p2, '1', @p4);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p5, 'AssetType', @p6, @p6);" +
            " INSERT INTO AssetTypeClassificationMapping (AssetTypeId, AssetClassificationId) VALUES (@p5, '1');" +
            " INSERT INTO AssetApprovalMaster (OutletId, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, Type) VALUES (@p2, @p4, '2026-01-05', @p7, 1, 1)",
            area, "197 City " + tag, outlet, "197 Outlet " + tag, Admin, type, "197 Cooler " + tag, "197 wants a cooler " + tag);
        // Only the outlet and type come back; the screen's row is found by the tagged outlet name
        // instead of the proposal's id.
        return (outlet, type);
    }

    [Fact]
    public async Task ContractTabKeepsTheContractOfAnApprovedProposal()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (outlet, type) = Proposed(tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        // The Contract tab lists the outlet as its name followed by its city in brackets.
        Assert.Contains("197 Outlet " + tag + " (197 City " + tag + ")", browser.Html);
        // The lazy [\s\S]*? takes the first Add Contract button after the outlet's name, and group
        // 1 is that control's name before $btnAddContract. Every field of the row is posted under
        // this prefix.
        var row = Regex.Match(browser.Html, "197 Outlet " + tag + "[\\s\\S]*?name=\"([^\"]+)\\$btnAddContract\"").Groups[1].Value;
        // An empty prefix means no Add Contract button followed the outlet's name.
        Assert.NotEqual("", row);
        var page = await browser.Post(row + "$btnAddContract");
        // The opened form's asset type list must include the new type.
        Assert.Contains(">197 Cooler " + tag + "</option>", page);
        // The dates are posted as dd-MMM-yyyy and checked in the table as 2026-02-01 and
        // 2027-01-31.
        page = await browser.Post(row + "$btnAdd", (row + "$ddlContractAssetType", type), (row + "$txtContractFromDate", "01-Feb-2026"), (row + "$txtContractToDate", "31-Jan-2027"));
        // Once the contract is kept, the proposal drops out of the list of proposals without a
        // contract.
        Assert.DoesNotContain("197 Outlet " + tag, page);
        Assert.Equal(type, Sql("SELECT AssetTypeId FROM Contract WHERE CustomerId = @p0 AND FromDate = '2026-02-01' AND ToDate = '2027-01-31' AND CreatedById = @p1", outlet, Admin));
    }

    // A text file picked as the contract's image is not kept: the contract is added without it.
    [Fact]
    public async Task ContractTabKeepsNoAttachmentThatIsNoImage()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (outlet, type) = Proposed(tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        var row = Regex.Match(browser.Html, "197 Outlet " + tag + "[\\s\\S]*?name=\"([^\"]+)\\$btnAddContract\"").Groups[1].Value;
        await browser.Post(row + "$btnAddContract");
        // PostFilesWithValues sends the row's fields together with a .txt file under the row's
        // image upload control.
        await browser.PostFilesWithValues(row + "$btnAdd", new[] { (row + "$ddlContractAssetType", type), (row + "$txtContractFromDate", "01-Feb-2026"), (row + "$txtContractToDate", "31-Jan-2027") },
            (row + "$fuImageUpload", "terms" + tag + ".txt", System.Text.Encoding.ASCII.GetBytes("197 terms")));
        // Images is expected as an empty string rather than NULL, and no file named after the tag
        // may remain in the site's AssetApproval folder.
        Assert.Equal("", Sql("SELECT Images FROM Contract WHERE CustomerId = @p0 AND AssetTypeId = @p1", outlet, type));
        Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(Browser.SiteFolder(), "AssetApproval"), "terms" + tag + "*"));
    }

    // An outlet of the admin's (its user, area) with an approved proposal (Type 1) and that proposal's contract, tagged.
    static (string Outlet, string User, object Proposal, object Contract) Contracted(string tag)
    {
        // Unlike Proposed, the outlet belongs to a fresh active user of Type 5, and allocations
        // are expected to go to that user.
        string outlet = Id15(), area = Id15(), user = Id15();
        // The batch ends with a SELECT, so the scalar returned is the new proposal's ID, found by
        // its tagged remarks.
        var proposal = Sql("INSERT INTO AreaLevelMaster (AreaId, City) VALUES (@p0, @p1);" +
            " INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@p4, @p5, 5, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, UserId) VALUES (@p2, @p3, @p0, @p4);" +
            " INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@p2, '1', @p6);" +
            " INSERT INTO AssetApprovalMaster (OutletId, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, Type) VALUES (@p2, @p6, '2026-01-05', @p7, 1, 1);" +
            " SELECT ID FROM AssetApprovalMaster WHERE ProposerRemarks = @p7",
            area, "197 City " + tag, outlet, "197 Outlet " + tag, user, "197 User " + tag, Admin, "197 wants a cooler " + tag);
        // Likewise, the contract is inserted and its Id is read back through the proposal it
        // belongs to.
        var contract = Sql("INSERT INTO Contract (CustomerId, FromDate, ToDate, AssetApprovalId, CreatedById) VALUES (@p0, '2026-02-01', '2027-01-31', @p1, @p2);" +
            " SELECT Id FROM Contract WHERE AssetApprovalId = @p1", outlet, proposal, Admin);
        return (outlet, user, proposal, contract);
    }

    // The tab's row of the tagged outlet, opened with its Add: the row's name prefix.
    static async Task<string> AddOnTab(Browser browser, string tab, string add, string tag)
    {
        // tab is a button name such as btnAllocation, and posting it switches the view. The row is
        // then searched for in browser.Html, the page that this post returned.
        await browser.Post(tab);
        var row = Regex.Match(browser.Html, "197 Outlet " + tag + "[\\s\\S]*?name=\"([^\"]+)\\$" + add + "\"").Groups[1].Value;
        Assert.NotEqual("", row);
        // The row's Add is pressed with no fields; the caller then posts the form that it opens.
        await browser.Post(row + "$" + add);
        return row;
    }

    [Fact]
    public async Task AllocationTabAllocatesAnAssetUnderTheContract()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (outlet, user, proposal, contract) = Contracted(tag);
        var asset = Id15();
        // The PWallBay row holds only the asset, with no outlet yet, so that the allocation can be
        // seen to set CustomerId.
        Sql("INSERT INTO AssetMaster (Id, AssetName, IsActive) VALUES (@p0, @p1, 1); INSERT INTO PWallBay (AssetId) VALUES (@p0)", asset, "197 Cooler " + tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        var row = await AddOnTab(browser, "btnAllocation", "btnAddAssetAllocation", tag);
        Assert.Contains(">197 Cooler " + tag + "</option>", browser.Html);
        // chkAsset is posted with the asset's name as its value, the same text that the option
        // shows.
        var page = await browser.Post(row + "$btnAllocate", (row + "$chkAsset", "197 Cooler " + tag), (row + "$txtAssetAllocationDate", "01-Mar-2026"));
        Assert.DoesNotContain("197 Outlet " + tag, page);
        // AllocatedToId is compared as an int, so the 15-character user id is parsed, turning
        // 000000001234567 into 1234567.
        Assert.Equal(int.Parse(user), Sql("SELECT AllocatedToId FROM AssetAllocation WHERE AssetId = @p0 AND ContractId = @p1 AND AssetApprovalId = @p2 AND AllocatedFromDate = '2026-03-01' AND CreatedById = @p3", asset, contract, proposal, Admin));
        Assert.Equal(outlet, Sql("SELECT CustomerId FROM PWallBay WHERE AssetId = @p0", asset));
    }

    [Fact]
    public async Task InstallationTabKeepsTheDayTheAssetWasInstalled()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (_, user, proposal, contract) = Contracted(tag);
        var asset = Id15();
        // The allocation is written without InstalledDate, which the Installation tab is expected
        // to fill.
        Sql("INSERT INTO AssetAllocation (AssetId, AllocatedToId, AllocatedFromDate, ContractId, AssetApprovalId) VALUES (@p0, @p1, '2026-03-01', @p2, @p3)", asset, user, contract, proposal);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        var row = await AddOnTab(browser, "btnInstallation", "btnAddAssetInstallation", tag);
        var page = await browser.Post(row + "$btnAssetInstallation", (row + "$txtInstallationDate", "05-Mar-2026"));
        Assert.DoesNotContain("197 Outlet " + tag, page);
        // Exactly one allocation row for the asset must carry the installed day of 2026-03-05.
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM AssetAllocation WHERE AssetId = @p0 AND InstalledDate = '2026-03-05'", asset)));
    }

    [Fact]
    public async Task DeAllocationTabTakesTheAssetBack()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        var (outlet, user, proposal, contract) = Contracted(tag);
        var asset = Id15();
        // A second proposal, of Type 2 and naming the asset, is the approved deallocation. The
        // allocation is already installed, and PWallBay holds the outlet.
        Sql("INSERT INTO AssetMaster (Id, AssetName, IsActive) VALUES (@p0, @p1, 1);" +
            " INSERT INTO AssetAllocation (AssetId, AllocatedToId, AllocatedFromDate, ContractId, AssetApprovalId, InstalledDate) VALUES (@p0, @p2, '2026-03-01', @p3, @p4, '2026-03-05');" +
            " INSERT INTO PWallBay (AssetId, AllocatedToID, CustomerId) VALUES (@p0, 1, @p5);" +
            " INSERT INTO AssetApprovalMaster (OutletId, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, Type, AssetId) VALUES (@p5, @p6, '2026-06-01', @p7, 1, 2, @p0)",
            asset, "197 Cooler " + tag, user, contract, proposal, outlet, Admin, "197 take it back " + tag);

        using var browser = await Browser.AdminOnScreen("45.000", "4090.000", "AssetContractAllocationFlow.aspx");
        var row = await AddOnTab(browser, "btnDeAllocation", "btnAddAssetDeAllocation", tag);
        await browser.Post(row + "$btnAssetDeAllocate", (row + "$txtDeAllocationDate", "10-Jun-2026"), (row + "$txtRemarks", "197 closed " + tag));
        // Deallocation must remove the asset's allocation row altogether.
        Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM AssetAllocation WHERE AssetId = @p0", asset)));
        // In history, AllocatedFromId is expected as text without leading zeros, hence
        // int.Parse(user).ToString(), along with the contract, the posted date and the remarks.
        Assert.Equal(int.Parse(user).ToString(), Sql("SELECT AllocatedFromId FROM AssetAllocationHistory WHERE AssetId = @p0 AND ContractId = @p1 AND DeAllocatedDate = '2026-06-10' AND Remarks = @p2", asset, contract, "197 closed " + tag));
        // The asset's PWallBay row must lose its outlet and read NULL afterwards.
        Assert.Equal(DBNull.Value, Sql("SELECT CustomerId FROM PWallBay WHERE AssetId = @p0", asset));
    }
}
