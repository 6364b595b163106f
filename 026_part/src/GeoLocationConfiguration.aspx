<%@ Page Language="C#" AutoEventWireup="true" Inherits="GeoLocationConfiguration" %>
<!DOCTYPE html>
<html>
<head>
    <title>Geo Location Configuration</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtkey" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Visible="false" OnClick="Export_Click" />
        <asp:GridView ID="grdKeys" runat="server" OnRowCreated="grdKeys_RowCreated" />
    </form>
</body>
</html>
