<%@ Page Language="C#" AutoEventWireup="true" Inherits="MDMCustomerList" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>MDM Customer List</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgMDMCustomers" OnCommand="DataGridNavigator1_Command1" />
        <asp:DataGrid ID="dgMDMCustomers" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgMDMCustomers" OnCommand="DataGridNavigator2_Command1" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgMDMCustomers" OnCommand="DataGridNavigator3_Command2" />
    </form>
</body>
</html>
