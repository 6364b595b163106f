<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.MarketPerformanceReports" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Market Performance Reports</title>
</head>
<body>
    <form id="frmMarketPerformanceReports" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdnMarketShareReportId" runat="server" />
        <asp:Button ID="btnMarketSharePerformance" runat="server" Text="Market Share Performance" OnClick="btnMarketSharePerformance_Click" />
        <asp:Button ID="btnVolumePerformance" runat="server" Text="Volume Performance" OnClick="btnVolumePerformance_Click" />
        <asp:Button ID="btnCoveragePerformance" runat="server" Text="Coverage Performance" OnClick="btnCoveragePerformance_Click" />
        <asp:Button ID="btnWallbayMarketShare" runat="server" Text="Wallbay Market Share" OnClick="btnWallbayMarketShare_Click" />
        <asp:Button ID="btnLargeGroupMarketInitiative" runat="server" Text="Large Group Market Initiative" OnClick="btnLargeGroupMarketInitiative_Click" />
        <asp:Button ID="btnConsolidatedReport" runat="server" Text="Consolidated Report" OnClick="btnConsolidatedReport_Click" />
        <div id="divControlFilter" runat="server" style="display:none">
            <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
            Distributor <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
            To Date <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="CalendarExtenderToDate" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <div id="divCustomerClass" runat="server">Customer Class <asp:ListBox ID="lstCustomerClass" runat="server" SelectionMode="Multiple" /></div>
            <div id="divOctroizone" runat="server">Octroizone <asp:ListBox ID="lstOctroizone" runat="server" SelectionMode="Multiple" /></div>
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Export To Excel" OnClick="btnExportToExcel_Click" />
            <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourite" Visible="false" OnClick="lnkBtnFavoutrite_Click" />
        </div>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
