<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DepletionReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Depletion Report</title>
    <script type="text/javascript">
        // Narrows the distributors to the chosen area's (btnLoadDistributor), when an area is chosen.
        function GetDistributor() {
            if (document.getElementById('txtAreaID').value != '') document.getElementById('btnLoadDistributor').click();
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="calenderExtndr" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnLoadDistributor" runat="server" Text="Load Distributors" OnClick="btnLoadDistributor_Click" />
        Sales Data For
        <asp:DropDownList ID="ddlSalesfor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesfor_SelectedIndexChanged">
            <asp:ListItem Value="1">Own Products</asp:ListItem>
            <asp:ListItem Value="2">Own and Competition Products</asp:ListItem>
            <asp:ListItem Value="3">Competition Products</asp:ListItem>
        </asp:DropDownList>
        Flavour <asp:ListBox ID="lstFlavour" runat="server" SelectionMode="Multiple" />
        Customer Class <asp:ListBox ID="lstCustmrClass" runat="server" SelectionMode="Multiple" />
        Customer Class 2 <asp:ListBox ID="lstCustmrClass2" runat="server" SelectionMode="Multiple" />
        Division <asp:ListBox ID="lstDivision" runat="server" SelectionMode="Multiple" />
        Brand <asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" />
        Customer Segment <asp:ListBox ID="lstCustSeg" runat="server" SelectionMode="Multiple" />
        Distributor <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:CheckBox ID="chkIncludePromotion" runat="server" Text="Include Promotion" />
        <asp:CheckBox ID="chkIncludeInvoiceDetails" runat="server" Text="Include Invoice Details" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnCSV" runat="server" Text="CSV" Enabled="false" OnClick="btnCSV_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourites" Visible="false" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
