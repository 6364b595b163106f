<%@ Page Language="C#" AutoEventWireup="false" Inherits="ProductTree" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Product Tree</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblLevel" runat="server" Text="Level" />
        <asp:DropDownList ID="ddlLevel" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdProductTree" />
            <asp:DataGrid ID="grdProductTree" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="Name" HeaderText="Name" />
                    <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                    <asp:BoundColumn DataField="LevelName" HeaderText="Level" />
                    <asp:BoundColumn DataField="ParentName" HeaderText="Parent" />
                    <asp:BoundColumn DataField="ERPCode" HeaderText="ERP Code" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdProductTree" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdProductTree" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
