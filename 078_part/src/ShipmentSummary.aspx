<%@ Page Language="C#" AutoEventWireup="false" Inherits="ShipmentSummary" %>
<!DOCTYPE html>
<html>
<head>
    <title>Shipment Summary</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        <asp:DropDownList ID="DropDownList1" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <asp:DataGrid ID="dgSummary" runat="server" />
    </form>
</body>
</html>
