<%@ Page Language="C#" AutoEventWireup="false" Inherits="SampleDataShip" %>
<!DOCTYPE html>
<html>
<head><title>Sample Data Shipment</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Sample Data Shipment" />
        <asp:Label ID="lblDateDisp" runat="server" />
        Brand <asp:DropDownList ID="ddlBrand" runat="server" />
        Month <asp:DropDownList ID="ddlbToDateMonth" runat="server" />
        Year <asp:DropDownList ID="ddlbToDateYear" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="Button2" runat="server" Text="Export To Excel" />
        <asp:Button ID="btnExportText" runat="server" Text="Export To Text" />
        <asp:DataGrid ID="dgAttendance" runat="server" />
    </form>
</body>
</html>
