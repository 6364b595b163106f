<%@ Page Language="C#" AutoEventWireup="true" Inherits="DisplayDashboardPopup" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" Visible="false" />
        <asp:TextBox ID="txtToDate" runat="server" Visible="false" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" Visible="false" />
        <asp:Label ID="lblDashBoard2" runat="server" />
    </form>
</body>
</html>
