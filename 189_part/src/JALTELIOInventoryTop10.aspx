<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIOInventoryTop10" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Top 10 Accounts</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblPeriod" runat="server" Text="Period" />
        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
            <asp:ListItem>This Month</asp:ListItem>
            <asp:ListItem Selected="True">Current Financial Year</asp:ListItem>
            <asp:ListItem>Last Month</asp:ListItem>
            <asp:ListItem>Last Financial Year</asp:ListItem>
            <asp:ListItem>This Week</asp:ListItem>
            <asp:ListItem>Last Week</asp:ListItem>
            <asp:ListItem>Date Range</asp:ListItem>
            <asp:ListItem>Current Financial Year + 1 Month</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblFrom0" runat="server" Text="From" />
        <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="lblFromDt" Format="d-MMM-yyyy" />
        <asp:Label ID="lblTo0" runat="server" Text="To" />
        <asp:TextBox ID="lblToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender4" runat="server" TargetControlID="lblToDt" Format="d-MMM-yyyy" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
