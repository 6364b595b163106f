using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 072's Asset Approval Tracking, opened from the menu (Transactions, Database/Data/ControlMaster.sql, 1720).
// The outlet, its area and who approves each step for the outlet's region (ProcessFlowApproval: the admin at both
// approval steps of process 1) are made here; the proposal, its approvals and the search go through the page.
public class Part072Tests
{
    const string Admin = "000000000000001";

    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static async Task<Browser> OpenPage()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-45.000");
        Assert.Contains("go('AssetApprovalTracking.aspx')", await browser.Post("Btn-1720.000"));
        Assert.Contains("name=\"txtCustomerID\"", await browser.Open("AssetApprovalTracking.aspx"));
        return browser;
    }

    // Approves the proposal of the outlet named in the pending list with a remark.
    static async Task<string> Approve(Browser browser, string page, string party, string remark)
    {
        int at = page.IndexOf(party);
        Assert.True(at >= 0, "the proposal is pending");
        var link = Regex.Match(page.Substring(at), @"grdPendingActions\$ctl\d+\$lnkApprove").Value;
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        return await browser.Post("btnSave", ("txtRemark", remark));
    }

    [Fact]
    public async Task AProposalWaitsOnEachApproverAndIsApprovedAtTheLastStep()
    {
        string tag = Tag(), area = tag.PadLeft(15, '0'), region = Tag().PadLeft(15, '0'), outlet = Tag().PadLeft(15, '0');
        string party = "072 Outlet " + tag, city = "072 City " + tag;
        using (var conn = Db())
        {
            var cmd = new SqlCommand("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region, City, State) VALUES (@A, @A, @R, @R, @City, '072 State');" +
                " INSERT INTO PCustomer (CustomerId, Party, AreaId, IsActive) VALUES (@C, @P, @A, 1);" +
                " INSERT INTO ProcessFlowApproval (ProcessFlowDetailsID, StepNo, ControlId, ControlValue, ApproverId) VALUES (2, 2, 'Region', @R, @U), (3, 3, 'Region', @R, @U)", conn);
            cmd.Parameters.AddWithValue("@A", area);
            cmd.Parameters.AddWithValue("@R", region);
            cmd.Parameters.AddWithValue("@City", city);
            cmd.Parameters.AddWithValue("@C", outlet);
            cmd.Parameters.AddWithValue("@P", party);
            cmd.Parameters.AddWithValue("@U", Admin);
            cmd.ExecuteNonQuery();
        }
        using var browser = await OpenPage();
        // Propose: the one process is chosen; the outlet's step-2 approver (the admin, by region) is whom it waits on.
        Assert.Contains("<option selected=\"selected\" value=\"1\">Asset Approval</option>", await browser.Post("btnPropose"));
        await browser.Post("btnSubmit", ("ddlProcess", "1"), ("ddlProposalType", "1"), ("hdfCustomerid", outlet),
            ("txtSubject", "072 Cooler " + tag), ("txtProposerRemark", "A cooler for the counter"));
        var page = await browser.Post("btnPendingAction");
        Assert.Contains(party + " (" + city + ")", page);
        Assert.Contains("\"072 Cooler " + tag + "\"", page);
        // The first approval records step 2 and hands it on to step 3's approver; the second, the last step, approves it.
        page = await Approve(browser, page, party, "Fine by region");
        page = await Approve(browser, page, party, "Fine by head office");
        Assert.DoesNotContain(party, page);
        using (var conn = Db())
        {
            var cmd = new SqlCommand("SELECT CAST(m.IsApproved AS varchar) + ':' + CAST(COUNT(d.SerialNo) AS varchar) + ':' + CAST(MAX(d.SerialNo) AS varchar)" +
                " FROM AssetApprovalMaster m JOIN AssetApprovalDetails d ON d.AssetApprovalId = m.ID WHERE m.OutletId = @C AND d.ApprovalStatus = 1 GROUP BY m.IsApproved", conn);
            cmd.Parameters.AddWithValue("@C", outlet);
            Assert.Equal("1:2:3", cmd.ExecuteScalar());
        }
        // The search finds the outlet's proposal, approved at step 3 of the progress bar.
        await browser.Post("btnSearch");
        page = await browser.Post("btnSearchAsset", ("hdfAssetPartyId", outlet), ("ddlType", ""));
        Assert.Matches("<td>" + party + "</td>\\s*<td>072 Cooler " + tag + "</td>[\\s\\S]*?<td>New Installation</td>\\s*<td>Approved</td>", page);
        Assert.Contains("class=\"active\"", page);
    }

    [Fact]
    public async Task AProposalWithoutRemarkIsRefused()
    {
        using var browser = await OpenPage();
        await browser.Post("btnPropose");
        var page = await browser.Post("btnSubmit", ("ddlProcess", "1"), ("ddlProposalType", "1"), ("hdfCustomerid", "000000000000001"),
            ("txtSubject", "072 No remark"), ("txtProposerRemark", ""));
        Assert.Contains("Please add Remark.", page);
    }
}
