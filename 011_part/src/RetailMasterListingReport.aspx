<%@ Page Language="C#" AutoEventWireup="true" Inherits="RetailMasterListingReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Retail Master Listing</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblUser" runat="server" />
        <asp:DropDownList ID="ddUser" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddDistributor" runat="server" />
        <asp:Label ID="lblFirmName" runat="server" Text="Firm Name :" />
        <asp:DropDownList ID="ddlFirmList" runat="server" />
        <asp:Label ID="lblCriteria" runat="server" Text="Filter :" />
        <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
        <asp:Label ID="lblValue" runat="server" Text="Value :" />
        <asp:DropDownList ID="ddlValue" runat="server" AppendDataBoundItems="true" />
        <asp:Button ID="btnAddCriteria" runat="server" Text="Add" OnClick="btnAddCriteria_Click" />
        <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove" OnClick="btnRemoveCriteria_Click" />
        <asp:Label ID="Label2" runat="server" Text="Selected Filters :" />
        <asp:ListBox ID="lstCriteria" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDt" runat="server" AutoPostBack="true" OnTextChanged="txtFromDt_TextChanged" />
        <asp:CalendarExtender ID="CE1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDt" runat="server" AutoPostBack="true" OnTextChanged="txtToDt_TextChanged" />
        <asp:CalendarExtender ID="CE2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="ChkAllDates" runat="server" Text="All Dates" />
        <asp:Label ID="lblCreationDate" runat="server" Text="Creation Date :" />
        <asp:DropDownList ID="ddlCreationDate" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Status :" />
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Text="All" Value="ALL" />
            <asp:ListItem Text="Active" Value="1" />
            <asp:ListItem Text="Inactive" Value="0" />
        </asp:DropDownList>
        <asp:CheckBox ID="chkSuperUser" runat="server" Text="Super User" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btnText" runat="server" Text="Export To Text" OnClick="btnText_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourites" OnClick="lnkBtnFavoutrite_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgRetailMaster" />
        <asp:DataGrid ID="dgRetailMaster" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgRetailMaster" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgRetailMaster" />
    </form>
</body>
</html>
