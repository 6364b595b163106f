<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletSurveyReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Survey Report</title>
</head>
<body>
    <form id="frmOutletSurveyReport" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Report <asp:DropDownList ID="ddlReport" runat="server" />
        State <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        District <asp:ListBox ID="lstDistrict" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="lstDistrict_SelectedIndexChanged" />
        City <asp:ListBox ID="lstCity" runat="server" SelectionMode="Multiple" />
        User <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderAllocatedFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderAllocatedTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
