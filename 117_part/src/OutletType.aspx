<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletType" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Type</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" OnClick="btnSelectedRecord_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdOutletType" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdOutletType" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdOutletType" />
        <asp:DataGrid ID="grdOutletType" runat="server" AutoGenerateColumns="false" OnItemCommand="grdOutletType_ItemCommand">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("Name") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
