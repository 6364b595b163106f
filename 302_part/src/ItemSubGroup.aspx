<%@ Page Language="C#" AutoEventWireup="false" Inherits="ItemSubGroup" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Sub Group</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblItemGroup" runat="server" Text="Name" />
        <asp:TextBox ID="txtBrandName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtBrandAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Generate Text" Enabled="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgItemSubGroup" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgItemSubGroup" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgItemSubGroup" />
        </div>
        <asp:DataGrid ID="dgItemSubGroup" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="Name" HeaderText="Item Sub Group" />
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                <asp:TemplateColumn HeaderText="Edit">
                    <ItemTemplate><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandName="Add" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
