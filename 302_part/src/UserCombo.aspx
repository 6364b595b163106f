<%@ Page Language="C#" AutoEventWireup="false" Inherits="UserCombo" %>
<!DOCTYPE html>
<html>
<head>
    <title>Select User</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="User" Visible="false" />
        <asp:DropDownList ID="ddlUser" runat="server" AutoPostBack="true" Visible="false" />
        <asp:CheckBox ID="LoginStatus" runat="server" Text="Logged in" AutoPostBack="true" />
        <asp:Button ID="btnLogin" runat="server" Text="Login" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
