<%@ Page Language="C#" AutoEventWireup="false" Inherits="SupplierGroup" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Supplier Group</title>
</head>
<body>
    <form id="Form1" runat="server">
        Supplier Group <asp:TextBox ID="txtSupplierGroup" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgSupplierGroup" />
        <asp:DataGrid ID="dgSupplierGroup" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Supplier Group">
                    <ItemTemplate><asp:LinkButton ID="lnkName" runat="server" CommandName="Add" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgSupplierGroup" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgSupplierGroup" />
    </form>
</body>
</html>
