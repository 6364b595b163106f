using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 278: Distributor Status (Reports 4511) and Asset Approval System (Transactions 4510), opened from the menu.
// The distributors, users and outlets they read are made here; the proposal of another salesman too (only the admin
// logs in), whose approval at step 2 (the proposer's parent, Database/Data/ProcessApprovalUsers.sql) goes through the page.
public class Part278Tests
{
    const string Admin = "000000000000001";

    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task DistributorStatusListsTheUsersDistributorsWithTheirLatestInvoice()
    {
        string tag = "278S" + Random.Shared.Next(1000000, 9999999), area = Id15(), salesman = Id15(), distUser = Id15(), dist = Id15();
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p1, @p1);" +
            " INSERT INTO UserMaster (Id, Name, Type, IsActive, AreaId) VALUES (@p2, @p3, 2, 1, @p0), (@p4, @p5, 3, 1, @p0);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p2, @p6);" +
            " INSERT INTO DistributorMaster (Id, Alias, UserId) VALUES (@p7, @p5, @p4);" +
            " INSERT INTO Sales (DistributorId, VoucherDate, LastEditDate) VALUES (@p7, '2026-01-10', '2026-01-12')",
            area, tag + " Area", salesman, tag + " Salesman", distUser, tag + " Dist", Admin, dist);
        using var browser = await Browser.AdminOnScreen("35.000", "4511.000", "DistStatus.aspx");
        Assert.Contains(tag + " Area</td><td>" + dist + "</td><td>" + tag + " Dist</td><td align=\"right\">01/10/2026", browser.Html);
        Assert.Contains(tag + " Dist", Browser.FileText(await browser.PostForPopupFile("btnExcel")));
        Assert.Contains(tag + " Dist", Encoding.UTF8.GetString(await browser.PostForFile("btnText")));
    }

    // A recent report that is no longer stored opens Distributor Status empty, not an error page.
    [Fact]
    public async Task DistributorStatusOpensFromARecentReportNoLongerStored()
    {
        using var browser = await Browser.AdminOnScreen("35.000", "4511.000", "DistStatus.aspx");
        Assert.Contains("btnExcel", await browser.Open("DistStatus.aspx?DisplayRecent=prDistributorStatus_" + Random.Shared.Next(900000000, int.MaxValue)));
    }

    [Fact]
    public async Task AssetApprovalSystemApprovesTheProposalOfTheAdminsSalesman()
    {
        string tag = "278A" + Random.Shared.Next(1000000, 9999999), salesman = Id15(), outlet = Id15();
        Sql("INSERT INTO PUSER (UserId, Name, IsActive, Type, parentIdList) VALUES (@p0, @p1, 1, 2, @p0 + ',' + @p2 + ',');" +
            " INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p3, @p4, 1);" +
            " INSERT INTO AssetApprovalMaster (OutletId, ProcessFlowDetailsID, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, ApproverRemarks) VALUES (@p3, 1, @p0, GETDATE(), @p5, 0, '')",
            salesman, tag + " Salesman", Admin, outlet, tag + " Outlet", tag + " A cooler");
        using var browser = await Browser.AdminOnScreen("45.000", "4510.000", "AssetApprovalSystem.aspx");
        // The proposal waits on the admin, the salesman's parent, at step 2: its link in the Pending tab opens it.
        var link = Regex.Match(browser.Html, "__doPostBack\\(&#39;(grdPending[^&]+)&#39;[^>]*>" + tag + " A cooler<").Groups[1].Value;
        Assert.NotEqual("", link);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains(tag + " Outlet", page);
        Assert.Contains(tag + " Salesman", page);
        string row = Regex.Match(page, "name=\"(grdAssetApproval\\$ctl\\d+)\\$imgbtnApprove\"").Groups[1].Value;
        Assert.NotEqual("", row);
        // Approving without a remark is refused.
        page = await browser.Post(row + "$imgbtnApprove", (row + "$imgbtnApprove.x", "1"), (row + "$imgbtnApprove.y", "1"));
        Assert.Contains("Please add Remark.", page);
        // The remark typed in the status popup, then Approve: step 2 is recorded as approved by the admin.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", row + "$lnkStatus"));
        await browser.Post("btnSave", ("txtRemark", tag + " Fine"));
        page = await browser.Post(row + "$imgbtnApprove", (row + "$imgbtnApprove.x", "1"), (row + "$imgbtnApprove.y", "1"));
        Assert.Contains("alert('Record updated Successfully.');", page);  // told, though the proposal's grid is emptied
        Assert.Equal("2:1:" + tag + " Fine", Sql("SELECT CAST(d.SerialNo AS varchar) + ':' + CAST(d.ApprovalStatus AS varchar) + ':' + d.Remarks FROM AssetApprovalDetails d" +
            " JOIN AssetApprovalMaster m ON m.ID = d.AssetApprovalId WHERE m.OutletId = @p0 AND d.UserId = @p1 AND d.ProcessFlowDetailsID = 2", outlet, Admin));
    }

    // The admin proposes as a salesman (step 1: the users of PUSER), so it stands in PUSER for this test only.
    [Fact]
    public async Task AssetApprovalSystemProposesAnAssetForTheOutletChosen()
    {
        string tag = "278P" + Random.Shared.Next(1000000, 9999999), outlet = Id15();
        bool added = Convert.ToInt32(Sql("SELECT COUNT(*) FROM PUSER WHERE UserId = @p0", Admin)) == 0;
        Sql("INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", outlet, tag + " Outlet");
        if (added) Sql("INSERT INTO PUSER (UserId, Name, IsActive) VALUES (@p0, 'admin', 1)", Admin);
        try
        {
            using var browser = await Browser.AdminOnScreen("45.000", "4510.000", "AssetApprovalSystem.aspx");
            var page = await browser.Post("btNewProcess");
            string row = Regex.Match(page, "name=\"(grdAssetApproval\\$ctl\\d+)\\$imgbtnSave\"").Groups[1].Value;
            Assert.NotEqual("", row);
            // A proposal without its outlet is refused.
            page = await browser.Post(row + "$imgbtnSave", (row + "$imgbtnSave.x", "1"), (row + "$imgbtnSave.y", "1"), (row + "$txtPraposerRemark", tag + " A cooler"));
            Assert.Contains("Please select Outlet.", page);
            // The outlet as the outlet box's list hands it to its hidden field, and the remark: the proposal is listed as proposed.
            page = await browser.Post(row + "$imgbtnSave", (row + "$imgbtnSave.x", "1"), (row + "$imgbtnSave.y", "1"),
                (row + "$hdfCustomerid", outlet), (row + "$txtPraposerRemark", tag + " A cooler"));
            Assert.Matches("grdProposed[^>]*>" + tag + " A cooler</a>", page);
            Assert.Equal("1:0", Sql("SELECT CAST(ProcessFlowDetailsID AS varchar) + ':' + CAST(IsApproved AS varchar) FROM AssetApprovalMaster WHERE OutletId = @p0 AND ProposerUserID = @p1", outlet, Admin));
        }
        finally
        {
            if (added) Sql("DELETE FROM PUSER WHERE UserId = @p0", Admin);
        }
    }
}
