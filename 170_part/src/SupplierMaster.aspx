<%@ Page Language="C#" AutoEventWireup="false" Inherits="SupplierMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Supplier Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        Area: <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="..." OnClick="MyLnkButton_Click" />
        Name: <asp:TextBox ID="txtName" runat="server" />
        Alias: <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSupplier" />
        <asp:DataGrid ID="dgSupplier" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate><asp:LinkButton ID="lnkName" runat="server" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' Text='<%# DataBinder.Eval(Container.DataItem, "NAME") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Pin" HeaderText="Pin" />
                <asp:BoundColumn DataField="Telephone" HeaderText="Telephone" />
                <asp:BoundColumn DataField="Login" HeaderText="Login" />
                <asp:BoundColumn DataField="EmailId" HeaderText="Email" />
                <asp:BoundColumn DataField="ContactPerson" HeaderText="Contact Person" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgSupplier" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgSupplier" />
    </form>
</body>
</html>
