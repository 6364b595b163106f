<%@ Page Language="C#" AutoEventWireup="false" Inherits="FieldActivity" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Field Activity</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtBrandName" runat="server" />
        Alias <asp:TextBox ID="txtBrandAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgBrand" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgBrand" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgBrand" />
        <asp:DataGrid ID="dgBrand" runat="server" PagerStyle-Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
