<%@ Page Language="C#" AutoEventWireup="false" Inherits="TempDailyDispatch" %>
<!DOCTYPE html>
<html>
<head>
    <title>Shipment Daily Dispatch</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        Till date <asp:TextBox ID="txtDate" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="Button2" runat="server" Text="Excel" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <asp:Label ID="lblDateDisp" runat="server" />
        <asp:DataGrid ID="dgAttendance" runat="server" />
    </form>
</body>
</html>
