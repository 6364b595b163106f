<%@ Page Language="C#" AutoEventWireup="true" Inherits="DefaultTrail" %>
<!DOCTYPE html>
<html>
<head>
    <title>Default Trail</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label" runat="server" />
    </form>
</body>
</html>
