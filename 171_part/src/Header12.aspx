<%@ Page Language="C#" AutoEventWireup="false" Inherits="Header12" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Header</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" />
    </form>
</body>
</html>
