<%@ Page Language="C#" AutoEventWireup="true" Inherits="DepletionForecastReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Depletion Forecast Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
