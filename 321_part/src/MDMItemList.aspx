<%@ Page Language="C#" AutoEventWireup="true" Inherits="MDMItemList" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>MDM Item List</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" OnClick="btnSelectedRecord_Click" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgMDMItems" OnCommand="DataGridNavigator1_Command1" />
        <asp:DataGrid ID="dgMDMItems" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgMDMItems" OnCommand="DataGridNavigator2_Command1" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgMDMItems" OnCommand="DataGridNavigator3_Command2" />
    </form>
</body>
</html>
