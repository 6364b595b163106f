<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmItemSize" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Size</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name
        <asp:TextBox ID="txtName" runat="server" />
        Alias
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:Button ID="btnSequence" runat="server" Text="Sequence" Enabled="false" OnClick="btnSequence_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdItemSize" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdItemSize" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdItemSize" />
        <asp:DataGrid ID="grdItemSize" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Size">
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
