<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportLinking" %>
<!DOCTYPE html>
<html>
<head>
    <title>Import Linking</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnPostLink" runat="server" Text="Link" OnClick="btnPostLink_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
    </form>
</body>
</html>
