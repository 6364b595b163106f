<%@ Page Language="C#" AutoEventWireup="false" Inherits="_9LTRSummary" %>
<!DOCTYPE html>
<html>
<head>
    <title>9 LTR Shipment Summary</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label6" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="9 LTR Shipment Summary" />
        <asp:Label ID="Label4" runat="server" Text="Till Date" />
        <asp:DropDownList ID="ddlbToDateDay" runat="server" />
        <asp:DropDownList ID="ddlbToDateMonth" runat="server" />
        <asp:DropDownList ID="ddlbToDateYear" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <asp:Label ID="lblDate" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="Button2" runat="server" Text="Export to Excel" />
        <asp:Button ID="Button1" runat="server" Text="Export to CSV" />
        <asp:DataGrid ID="dgAttendance" runat="server" />
    </form>
</body>
</html>
