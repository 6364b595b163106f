<%@ Page Language="C#" AutoEventWireup="true" Inherits="LiveSalesReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Live Sales Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblFrom" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="d-MMM-yyyy" />
        <asp:Label ID="lblTo" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="d-MMM-yyyy" />
        <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdSales" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="grdSales" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdSales" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdSales" OnCommand="dgRightNav_Command" />
        </div>
    </form>
</body>
</html>
