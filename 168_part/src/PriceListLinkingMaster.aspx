<%@ Page Language="C#" AutoEventWireup="true" Inherits="PriceListLinkingMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Price List Linking Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblDescription" runat="server" Text="Description" AssociatedControlID="txtDescription" />
        <asp:TextBox ID="txtDescription" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" AssociatedControlID="txtFromDt" />
        <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" AssociatedControlID="txtToDt" />
        <asp:TextBox ID="txtToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgPriceList" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgPriceList" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgPriceList" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgPriceList" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
