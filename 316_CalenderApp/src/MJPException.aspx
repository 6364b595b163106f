<%@ Page Language="C#" AutoEventWireup="true" Inherits="MJPExceptionReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>MJP Exception Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnMJPExceptionListing" runat="server" Text="MJP Exception Listing" OnClick="btnMJPExceptionListing_Click" />
        <asp:Button ID="btnMJPExceptionSummary" runat="server" Text="MJP Exception Summary" OnClick="btnMJPExceptionSummary_Click" />
        <asp:HiddenField ID="MJPExceptionReportId" runat="server" />
        <div id="idMJPExceptionReport" runat="server" style="display: none">
            <asp:ListBox ID="lstRegion" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
            <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
            <asp:ListBox ID="lstMonthYear" runat="server" SelectionMode="Multiple" />
            <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:TextBox ID="txtToDate" runat="server" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        </div>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
