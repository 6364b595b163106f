<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.LSReports" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>LS Reports</title>
</head>
<body>
    <form id="frmLSReports" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="LSReportId" runat="server" />
        <asp:Button ID="btnDumpReport" runat="server" Text="Retailing Report" OnClick="btnDumpReport_Click" />
        <asp:Button ID="btnStockAndSalesReport" runat="server" Text="Stock and Sales Report" OnClick="btnStockAndSalesReport_Click" />
        <asp:Button ID="btnHeatMapReport" runat="server" Text="Heat Map Report" OnClick="btnHeatMapReport_Click" />
        <asp:Button ID="btnDSRvsDealerPurchaseReport" runat="server" Text="DSR vs Dealer Purchase Report" OnClick="btnDSRvsDealerPurchaseReport_Click" />
        <div id="idLSReports" runat="server" style="display: none">
            Region <asp:ListBox ID="lstRegion" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
            Product Description <asp:ListBox ID="lstMajor" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlMajor_SelectedIndexChanged" />
            Product Sub Description <asp:ListBox ID="lstMinor" runat="server" SelectionMode="Multiple" />
            Dealer <asp:ListBox ID="lstDealer" runat="server" SelectionMode="Multiple" />
            From Date <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="txtFromDate_CalendarExtender" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            To Date <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="txttoDate_CalendarExtender" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <asp:RadioButtonList ID="rbnType" runat="server" Visible="false">
                <asp:ListItem Value="1" Text="Day" Selected="True" />
                <asp:ListItem Value="2" Text="Month" />
            </asp:RadioButtonList>
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
            <asp:Label ID="lblErrorMsg" runat="server" />
            <asp:Label ID="lblCount" runat="server" />
            <asp:Label ID="lblCriteria" runat="server" />
            <asp:Label ID="lblReport" runat="server" />
            <asp:GridView ID="dgLSReport" runat="server" AllowPaging="true" PageSize="50" OnPageIndexChanging="dgLSReport_PageIndexChanging" />
        </div>
    </form>
</body>
</html>
