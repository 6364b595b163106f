<%@ Page Language="C#" AutoEventWireup="true" Inherits="WeeklyPlanReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Weekly Plan Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblTSE" runat="server" />
        <asp:DropDownList ID="ddlTSE" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTSE_SelectedIndexChanged" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnExportCSV" runat="server" Text="Export To CSV" Enabled="false" OnClick="btnExportCSV_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:GridView ID="gvWeeklyPlan" runat="server" OnRowDataBound="gvWeeklyPlan_RowDataBound" />
    </form>
</body>
</html>
