<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletClassification" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Classification</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="False" OnClick="btnSelectedRecord_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="False" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Generate Text" Enabled="False" OnClick="Text_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdOutletClass" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="grdOutletClass" runat="server" AutoGenerateColumns="False" PagerStyle-Visible="false" OnItemCommand="grdOutletClass_ItemCommand">
            <Columns>
                <asp:BoundColumn DataField="Name" HeaderText="Outlet Class" />
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                <asp:TemplateColumn HeaderText="Edit">
                    <ItemTemplate><asp:LinkButton ID="LinkButtonGrid" runat="server" Text="Edit" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdOutletClass" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdOutletClass" OnCommand="dgRightNav_Command" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="False" />
    </form>
</body>
</html>
