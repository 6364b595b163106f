<%@ Page Language="C#" AutoEventWireup="true" Inherits="AllIndiaDepletionReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>All India Depletion Report</title>
</head>
<body>
    <form id="form1" runat="server">
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnCSV" runat="server" Text="CSV" Enabled="false" OnClick="btnCSV_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
