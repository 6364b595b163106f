<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportPostProcess" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Post Process</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnPostProcess" runat="server" Text="Post Process" OnClick="btnPostLink_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
