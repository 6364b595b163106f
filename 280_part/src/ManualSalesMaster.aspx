<%@ Page Language="C#" AutoEventWireup="false" Inherits="ManualSalesMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Manual Sales Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSales" Visible="false" />
        <asp:DataGrid ID="dgSales" runat="server" AllowPaging="true" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgSales" Visible="false" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgSales" Visible="false" />
    </form>
</body>
</html>
