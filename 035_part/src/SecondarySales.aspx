<%@ Page Language="C#" AutoEventWireup="true" Inherits="SecondarySales" %>
<!DOCTYPE html>
<html>
<head>
    <title>Secondary Sales</title>
</head>
<body>
    <form id="Form1" runat="server">
        As on <asp:TextBox ID="txtDt" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblSecSalesReport" runat="server" />
    </form>
</body>
</html>
