<%@ Page Language="C#" AutoEventWireup="false" Inherits="TileMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Tile Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgControls" />
        <asp:DataGrid ID="dgControls" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("Name") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                <asp:BoundColumn DataField="MenuDescription" HeaderText="Description" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgControls" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgControls" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
