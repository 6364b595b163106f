<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DistributorSettingsDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Settings Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        Date Period Key
        <asp:DropDownList ID="ddlDatePeriodKey" runat="server">
            <asp:ListItem Value="VoucherDate" Text="Voucher Date" />
            <asp:ListItem Value="ChalanDate" Text="Chalan Date" />
        </asp:DropDownList>
        <asp:CheckBox ID="chkIsDifferentialImport" runat="server" Text="Differential Import" />
        <asp:CheckBox ID="chkIsDateRange" runat="server" Text="Date Range" />
        Differential Cut Off Date <asp:Label ID="lblDiffentialCutOffDateValue" runat="server" />
        <asp:CheckBox ID="chkIsPostClosingStock" runat="server" Text="Post Closing Stock" />
        <asp:CheckBox ID="chkIsCompanyPurchase" runat="server" Text="Company Purchase" />
        <asp:CheckBox ID="chkIsTPWisePosting" runat="server" Text="TP Wise Posting" />
        File Format <asp:DropDownList ID="ddlFileFormatType" runat="server" />
        <asp:CheckBox ID="ChkDisableImporting" runat="server" Text="Disable Importing" />
        Remark <asp:TextBox ID="txtRemarksReasonforDisableImporting" runat="server" TextMode="MultiLine" />
        File Type <asp:DropDownList ID="ddlFileType" runat="server" />
        Module Type <asp:DropDownList ID="ddlModuleType" runat="server" />
        File Extension <asp:DropDownList ID="ddlFileExtension" runat="server" />
        Period <asp:DropDownList ID="ddlPeriod" runat="server" />
        Date Format <asp:TextBox ID="txtDateFormat" runat="server" />
        Quantity In <asp:DropDownList ID="ddlQtyType" runat="server" />
        Naming Convention
        <asp:RadioButtonList ID="rbtlNamingConv" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="1" Text="Old" />
            <asp:ListItem Value="2" Text="New" />
        </asp:RadioButtonList>
        Columns <asp:CheckBoxList ID="chkLstColumns" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkLstColumns_SelectedIndexChanged" RepeatDirection="Horizontal" />
        Files
        <asp:CheckBoxList ID="chklFiles" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="PR" Text="PRODUCT" />
            <asp:ListItem Value="AD" Text="RETAILER" />
            <asp:ListItem Value="IN" Text="SALE" />
            <asp:ListItem Value="OT" Text="ADJUSTMENT" />
            <asp:ListItem Value="DN" Text="PURCHASE" />
            <asp:ListItem Value="BL" Text="BILL" />
            <asp:ListItem Value="OS" Text="OUTSTANDING" />
            <asp:ListItem Value="CL" Text="CLOSINGSTOCK" />
            <asp:ListItem Value="RT" Text="RETURNS" />
        </asp:CheckBoxList>
        <asp:CheckBox ID="chkShowOptions" runat="server" Text="Item Auto Link" AutoPostBack="true" OnCheckedChanged="chkShowOptions_CheckedChanged" />
        <asp:DropDownList ID="rblOptions" runat="server" />
        <asp:CheckBox ID="chkShowOptions2" runat="server" Text="Customer Auto Link" AutoPostBack="true" OnCheckedChanged="chkShowOptions2_CheckedChanged" />
        <asp:DropDownList ID="RadioButtonList1" runat="server" />
        <asp:CheckBox ID="chkShowOptions3" runat="server" Text="Supplier Auto Link" AutoPostBack="true" OnCheckedChanged="chkShowOptions3_CheckedChanged" />
        <asp:DropDownList ID="RadioButtonList2" runat="server" />
        <asp:CheckBox ID="ChkNotForIssueCreation" runat="server" Text="Not For Issue Creation" />
        <asp:CheckBox ID="ChkFileReceiveAlert" runat="server" Text="File Receive Alert" />
        <asp:CheckBox ID="ChkFileNotReceiveAlert" runat="server" Text="File Not Receive Alert" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" CausesValidation="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
    </form>
</body>
</html>
