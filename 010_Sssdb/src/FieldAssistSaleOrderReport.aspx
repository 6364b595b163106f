<%@ Page Language="C#" AutoEventWireup="true" Inherits="FieldAssistSaleOrderReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Field Assist Sale Order Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Distributor <asp:DropDownList ID="cmbDistributor" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="MonthWiseReportId" runat="server" Text="Month Wise Report" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:Label ID="NoRecord" runat="server" />
        <asp:GridView ID="gvSaleOrderReport" runat="server" AllowPaging="true" PageSize="50" OnPageIndexChanging="gvSaleOrderReport_PageIndexChanging" />
    </form>
</body>
</html>
