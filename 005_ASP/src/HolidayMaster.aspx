<%@ Page Language="C#" AutoEventWireup="false" Inherits="HolidayMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Holiday Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Remarks <asp:TextBox ID="txtRemarks" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgHolidayMaster" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgHolidayMaster" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgHolidayMaster" />
        <asp:DataGrid ID="dgHolidayMaster" runat="server" />
    </form>
</body>
</html>
