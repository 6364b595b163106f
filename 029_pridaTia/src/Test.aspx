<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.Test" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblReportTitle" runat="server" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourites" />
        <asp:Label ID="lblControl" runat="server" />
        <asp:Label ID="lblWC" runat="server" />
        <asp:Label ID="lblRptCriteria" runat="server" />
        <asp:CheckBox ID="chkSrNo" runat="server" Text="Sr No" />
        <asp:CheckBox ID="chkColHead" runat="server" Text="Column Headings" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" />
        <img id="processing" runat="server" src="images/wait.gif" alt="" />
        <asp:Button ID="btnDSExport" runat="server" Text="Export Data" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" PagerStyle-Visible="false" OnItemDataBound="dgReportGrid_ItemDataBound" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
