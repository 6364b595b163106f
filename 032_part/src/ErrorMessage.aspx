<%@ Page Language="C#" AutoEventWireup="true" Inherits="ErrorMessage" %>
<!DOCTYPE html>
<html>
<head>
    <title>Error</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblErrorDetails" runat="server" />
    </form>
</body>
</html>
