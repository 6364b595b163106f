<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DumpReports" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dump Reports</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblReport" runat="server" Text="Dump Report Of :" />
        <asp:RadioButtonList ID="rblDumpReport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblDumpReport_SelectedIndexChanged">
            <asp:ListItem Value="1" Selected="True">Sales</asp:ListItem>
            <asp:ListItem Value="2">Purchase</asp:ListItem>
            <asp:ListItem Value="3">Adjustment</asp:ListItem>
        </asp:RadioButtonList>
        <asp:CheckBox ID="chkIncludeDateValidation" runat="server" Text="Include Validation" Checked="true" AutoPostBack="true" OnCheckedChanged="chkIncludeDateValidation_CheckedChanged" />
        <asp:CheckBox ID="chkIncludePromotion" runat="server" Text="Include Promotion" AutoPostBack="true" OnCheckedChanged="chkIncludePromotion_CheckedChanged" />
        <asp:CheckBox ID="chkIncludeTransfer" runat="server" Text="Include Transfer" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblOutputIn" runat="server" Text="Output In :" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:CheckBox ID="chkAdditionalDetails" runat="server" Text="Sales Additional Details" />
        <asp:Label ID="lblInvoiceNo" runat="server" Text="Invoice Number :" />
        <asp:TextBox ID="txtInvoiceNo" runat="server" />
        <asp:CheckBox ID="chkIncludeExceptionEntries" runat="server" Text="Include Exception Entries" />
        <asp:FileUpload ID="fuBrowseExcel" runat="server" />
        <asp:Button ID="btnUploadCriteria" runat="server" Text="Upload Criteria" OnClick="btnUploadCriteria_Click" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" OnClick="btnExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
