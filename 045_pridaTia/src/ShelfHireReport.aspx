<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ShelfHireReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Shelf Hire Report</title>
</head>
<body>
    <form id="frmShelfHireReport" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="idShelfHireReport" runat="server">
            <asp:HiddenField ID="ShelfHireReportId" runat="server" Value="ShelfHireReport" />
            Region <asp:ListBox ID="lstRegion" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
            State <asp:ListBox ID="lstState" runat="server" SelectionMode="Multiple" />
            SR Name <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
            From Date <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="txtFromDate_CalendarExtender" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            To Date <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="txttoDate_CalendarExtender" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
            <asp:Label ID="lblErrorMsg" runat="server" />
            <asp:Label ID="lblReport" runat="server" />
        </div>
    </form>
</body>
</html>
