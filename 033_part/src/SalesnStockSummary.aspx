<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesnStockSummary" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales and Stock Summary</title>
</head>
<body>
    <form id="Form1" runat="server">
        Month <asp:DropDownList ID="ddlbToDateMonth" runat="server" />
        Year <asp:DropDownList ID="ddlbToDateYear" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:Button ID="btnExportToCSV" runat="server" Text="Export To CSV" OnClick="btnExportToCSV_Click" />
        <asp:Label ID="lblDateDisp" runat="server" />
        <asp:DataGrid ID="dgAttendance" runat="server" OnItemDataBound="dgAttendance_ItemDataBound" OnSelectedIndexChanged="dgAttendance_SelectedIndexChanged" />
    </form>
</body>
</html>
