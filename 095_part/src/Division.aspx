<%@ Page Language="C#" AutoEventWireup="false" Inherits="Division" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Division</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDivision" runat="server" Text="Division" /> <asp:TextBox ID="txtDivision" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" /> <asp:TextBox ID="txtDivisionAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDivision" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDivision" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDivision" />
            <asp:DataGrid ID="dgDivision" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Name">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkAdd" runat="server" CommandName="Add" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("Name") %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                </Columns>
            </asp:DataGrid>
        </div>
    </form>
</body>
</html>
