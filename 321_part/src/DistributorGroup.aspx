<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistributorGroup" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Group</title>
</head>
<body>
    <form id="Form1" runat="server">
        Distributor Group
        <asp:TextBox ID="txtDistributorGroup" runat="server" />
        Alias
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDistributorGroup" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDistributorGroup" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDistributorGroup" />
        <asp:DataGrid ID="dgDistributorGroup" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Distributor Group">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" CommandName="Add" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("Name") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
