<%@ Page Language="C#" AutoEventWireup="false" Inherits="ItemGroup" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Group</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblItemGroup" runat="server" Text="Item Group" />
        <asp:TextBox ID="txtBrandName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtBrandAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgItemGroup" />
            <asp:DataGrid ID="dgItemGroup" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Item Group">
                        <ItemTemplate><asp:LinkButton ID="lnkName" runat="server" CommandName="Add" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgItemGroup" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgItemGroup" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" />
    </form>
</body>
</html>
