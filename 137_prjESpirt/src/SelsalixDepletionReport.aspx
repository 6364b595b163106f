<%@ Page Language="C#" AutoEventWireup="true" Inherits="prjESpirt.SelsalixDepletionReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Depletion Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        Area <asp:TextBox ID="txtAreaID" runat="server" />
        Sales Data For
        <asp:DropDownList ID="ddlSalesfor" runat="server">
            <asp:ListItem Value="1">Own Products</asp:ListItem>
            <asp:ListItem Value="2">Own and Competition Products</asp:ListItem>
            <asp:ListItem Value="3">Competition Products</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBox ID="chkIncludePromotion" runat="server" Text="Include Promotion" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnCSV" runat="server" Text="Export to CSV" Enabled="false" OnClick="btnCSV_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" />
    </form>
</body>
</html>
