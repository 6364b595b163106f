<%@ Page Language="C#" AutoEventWireup="false" Inherits="OctroiZone" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Octroi Zone</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblOctroiZone" runat="server" Text="Octroi Zone" />
        <asp:TextBox ID="txtOctroiZoneName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtOctroiZoneAlias" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgOctroi" />
            <asp:DataGrid ID="dgOctroi" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Octroi Zone">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkName" runat="server" CommandName="Add" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("Name") %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgOctroi" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgOctroi" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
