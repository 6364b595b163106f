<%@ Page Language="C#" AutoEventWireup="false" Inherits="UserMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>User Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblUserType" runat="server" Text="User Type" />
        <asp:DropDownList ID="ddlUserType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgUser" />
            <asp:DataGrid ID="dgUser" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Name">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkUser" runat="server" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("NAME") %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Login" HeaderText="Login" />
                    <asp:BoundColumn DataField="EmailId" HeaderText="Email" />
                    <asp:BoundColumn DataField="Telephone" HeaderText="Telephone" />
                    <asp:BoundColumn DataField="Pin" HeaderText="Pin" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgUser" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgUser" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
