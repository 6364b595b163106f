<%@ Page Language="C#" AutoEventWireup="true" Inherits="LiveSalesSalesmanwiseReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Live Sales Salesmanwise Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" OnClick="Export_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdSales" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="grdSales" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdSales" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdSales" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
