<%@ Page Language="C#" AutoEventWireup="true" Inherits="LSAuditLogReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>LS Audit Log Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="d-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblRegion" runat="server" Text="Region" />
        <asp:ListBox ID="lstRegion" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:Label ID="lblUser" runat="server" Text="User Name" />
        <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:HiddenField ID="LSAuditLogReportId" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" ForeColor="Red" />
        <asp:Label ID="lblCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
