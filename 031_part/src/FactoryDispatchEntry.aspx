<%@ Page Language="C#" AutoEventWireup="false" Inherits="FactoryDispatchEntry" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Factory Dispatch Entry</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <asp:DataGrid ID="dgDispatchEntry" runat="server" />
    </form>
</body>
</html>
