<%@ Page Language="C#" AutoEventWireup="true" Inherits="DSRReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>DSR Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rbnType" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblDSRReport_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Linked" Selected="True" />
            <asp:ListItem Value="1" Text="Unlinked" />
        </asp:RadioButtonList>
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        From Date: <asp:TextBox ID="txtFromDate" runat="server" />
        To Date: <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem Text="HTML" />
            <asp:ListItem Text="Excel" />
            <asp:ListItem Text="CSV" />
            <asp:ListItem Text="Text" />
        </asp:DropDownList>
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgPurchaseData" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgPurchaseData" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgPurchaseData" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgPurchaseData" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
