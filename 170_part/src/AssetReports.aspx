<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssetReports" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Reports</title>
</head>
<body>
    <form id="frmAssetReports" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="AssetReportId" runat="server" />
        <asp:Button ID="btnInstallationListing" runat="server" Text="Installation Listing" OnClick="btnInstallationListing_Click" />
        <asp:Button ID="btnAssetValuation" runat="server" Text="Asset Valuation" OnClick="btnAssetValuation_Click" />
        <asp:Button ID="btnPayout" runat="server" Text="Payout" OnClick="btnPayout_Click" />
        <asp:Button ID="btnContractAnalysis" runat="server" Text="Contract Analysis" OnClick="btnContractAnalysis_Click" />
        <asp:Button ID="btnAssetVerification" runat="server" Text="Asset Verification" OnClick="btnAssetVerification_Click" />
        <asp:Button ID="Button1" runat="server" Text="Asset MJP" OnClick="btnAssetMJP_Click" />
        <div id="idAllocation" runat="server">
            <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
            <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
            <asp:DropDownList ID="ddlCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCity_SelectedIndexChanged" />
            From <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="txtFromDate_CalendarExtender" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            To <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="txttoDate_CalendarExtender" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <asp:DropDownList ID="ddlWallbayDesc" runat="server" />
            <asp:DropDownList ID="ddlSalesman" runat="server" />
            <asp:DropDownList ID="ddlAssetType" runat="server" />
            <asp:DropDownList ID="ddlGroupBy" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupBy_SelectedIndexChanged" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
            <asp:Label ID="lblMsg" runat="server" />
            <asp:Label ID="lblErrorMsg" runat="server" />
            <asp:GridView ID="dgAssetReport" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgAssetReport_PageIndexChanging" />
        </div>
    </form>
</body>
</html>
