<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AttendanceReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Attendance Report</title>
</head>
<body>
    <form id="frmAttendanceReport" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:HiddenField ID="AttendanceReportId" runat="server" Value="AttendanceReport" />
        Month <asp:TextBox ID="txtFromDate" runat="server" />
        User <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
        <asp:CheckBox ID="chkIncludeAll" runat="server" Text="Include All" AutoPostBack="true" OnCheckedChanged="chkIncludeAll_CheckedChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Excel" OnClick="btnExport_Click" />
        <asp:Button ID="btnExportCSV" runat="server" Text="CSV" OnClick="btnExportCSV_Click" />
        <asp:Button ID="btnExportTxt" runat="server" Text="Text" OnClick="btnExportTxt_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
