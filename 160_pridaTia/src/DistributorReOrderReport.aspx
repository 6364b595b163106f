<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DistributorReOrderReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Stock Re-Order Status</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="TextBox1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblFrom" runat="server" Text="As On" />
        <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        <asp:DropDownList ID="ddlInvTP" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="UOM" />
        <asp:DropDownList ID="ddlUOM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUOM_SelectedIndexChanged" />
        <asp:Label ID="lblStockNorm" runat="server" Text="Stock Norm" Visible="false" />
        <asp:TextBox ID="txtStockNorm" runat="server" Visible="false" />
        <asp:CheckBox ID="chkShowAllProducts" runat="server" Text="Show All Products" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnGetDistributor" runat="server" Text="Get" OnClick="btnGetDistributor_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistReorderReport" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgDistReorderReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistReorderReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistReorderReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
