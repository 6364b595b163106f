<%@ Page Language="C#" AutoEventWireup="false" Inherits="Smile.net.GenericSubgroupmaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Generic Sub Group Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblGSubName" runat="server" Text="Name" />
        <asp:TextBox ID="txtGSubName" runat="server" />
        <asp:Label ID="lblGSubAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtBrandAlias" runat="server" />
        <asp:Button ID="btGSubSearch" runat="server" Text="Search" />
        <asp:Button ID="btGSubReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgGenericSubGroup" />
            <asp:DataGrid ID="dgGenericSubGroup" runat="server" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgGenericSubGroup" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgGenericSubGroup" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" />
    </form>
</body>
</html>
