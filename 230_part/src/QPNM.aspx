<%@ Page Language="C#" AutoEventWireup="false" Inherits="QPNM" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>QPNM</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="QPNM" />
        <asp:Label ID="lblDateDisp" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="Date" /> <asp:TextBox ID="txtDate" runat="server" />
        <asp:HyperLink ID="linkDate" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="Button2" runat="server" Text="Export To Excel" />
        <asp:Button ID="btnExportText" runat="server" Text="Export To Text" />
        <asp:DataGrid ID="dgAttendance" runat="server" />
    </form>
</body>
</html>
