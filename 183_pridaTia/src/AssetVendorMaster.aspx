<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AssetVendorMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Vendor Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <div id="DIV1" runat="server">
            <asp:Label ID="lblVendorName" runat="server" Text="Vendor Name" /> <asp:TextBox ID="txtVendorName" runat="server" />
            <asp:Label ID="lblVendorAlias" runat="server" Text="Vendor Alias" /> <asp:TextBox ID="txtVendorAlias" runat="server" />
            <asp:Button ID="btSearch" runat="server" Text="Search" />
            <asp:Button ID="btReset" runat="server" Text="Reset" />
            <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgVendor" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgVendor" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgVendor" />
        <asp:DataGrid ID="dgVendor" runat="server" />
    </form>
</body>
</html>
