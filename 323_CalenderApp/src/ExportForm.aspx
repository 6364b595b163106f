<%@ Page Language="C#" AutoEventWireup="false" Inherits="ExportForm" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Export</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="Export" runat="server" Text="Export" />
        <asp:Button ID="Cancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
