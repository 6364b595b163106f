<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReadSessionVariables" %>
<!DOCTYPE html>
<html>
<head>
    <title>Read Session Variables</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ListBox ID="ListBox1" runat="server" />
        <asp:TextBox ID="TextBox1" runat="server" />
    </form>
</body>
</html>
