<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SelsalixMiniBeatComplianceReport" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Beat Compliance Report</title>
    <script type="text/javascript">
        function getAreaTree() { window.open('ViewAreaTreeImage.aspx?parentName=zylemminibeatcompliancereport&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); }
        function myFunction(url) { window.open(url, '_blank', 'status=no,scrollbars=1,width=650,height=500,left=200,top=200'); }
    </script>
</head>
<body>
    <form id="frmBeatReport" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="idBeatReport" runat="server">
            <asp:HiddenField ID="BeatReportId" runat="server" Value="BeatReport" />
            User <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
            <asp:CheckBox ID="chkIncludeAll" runat="server" Text="Include all" AutoPostBack="true" OnCheckedChanged="chkIncludeAll_CheckedChanged" />
            <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
            <asp:TextBox ID="txtAreaName" runat="server" />
            <asp:TextBox ID="txtAreaID" runat="server" />
            From Date <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="txtFromDate_CalendarExtender" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            To Date <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="txtToDate_CalendarExtender" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            <asp:ImageButton ID="btnExport" runat="server" AlternateText="Excel" OnClick="btnExport_Click" />
            <asp:Button ID="btnExportCSV" runat="server" Text="CSV" OnClick="btnExportCSV_Click" />
            <asp:Button ID="btnExportTxt" runat="server" Text="Text" OnClick="btnExportTxt_Click" />
            <asp:Button ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" OnClick="lnkBtnFavoutrite_Click" />
            <asp:Label ID="lblErrorMsg" runat="server" />
            <asp:Label ID="lblReport" runat="server" />
        </div>
    </form>
</body>
</html>
