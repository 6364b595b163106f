<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAddNewUser" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add New User</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Address <asp:TextBox ID="txtAddress" runat="server" />
        Pin <asp:TextBox ID="txtPin" runat="server" />
        Telephone <asp:TextBox ID="txtTelephone" runat="server" />
        Fax <asp:TextBox ID="txtFax" runat="server" />
        Login <asp:TextBox ID="txtLogin" runat="server" />
        Password <asp:TextBox ID="txtPassword" runat="server" />
        Type <asp:TextBox ID="txtType" runat="server" />
        Email <asp:TextBox ID="txtEmail" runat="server" />
        Parent <asp:DropDownList ID="ddlParent" runat="server" />
        Branch <asp:DropDownList ID="ddlBranch" runat="server" />
        Area <asp:DropDownList ID="ddlArea" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
