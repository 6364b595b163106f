<%@ Page Language="C#" AutoEventWireup="false" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head>
    <title>Login</title>
</head>
<body>
    <form id="Form1" runat="server">
        User Id <asp:TextBox ID="txtUserId" runat="server" />
        Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <asp:Button ID="btLogin" runat="server" Text="Login" />
        <asp:Button ID="btClear" runat="server" Text="Clear" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:LinkButton ID="lnkForgotPassword" runat="server" Text="Forgot Password" />
    </form>
</body>
</html>
