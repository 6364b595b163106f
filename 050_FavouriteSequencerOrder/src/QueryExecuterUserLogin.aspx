<%@ Page Language="C#" AutoEventWireup="false" Inherits="QueryExecuterUserLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Query Executer Login</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblPeriod" runat="server" Text="User Name" />
        <asp:TextBox ID="txtUserName" runat="server" />
        <asp:Label ID="lblPeriod0" runat="server" Text="Password" />
        <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <asp:Button ID="btnLoginTop" runat="server" Text="Login" OnClick="btnLoginTop_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
