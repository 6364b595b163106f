<%@ Page Language="C#" AutoEventWireup="true" Inherits="Manual" %>
<!DOCTYPE html>
<html>
<head>
    <title>Manual</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" />
    </form>
</body>
</html>
