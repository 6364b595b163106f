<%@ Page Language="C#" AutoEventWireup="true" Inherits="ScoreCard" %>
<!DOCTYPE html>
<html>
<head>
    <title>Score Card</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
