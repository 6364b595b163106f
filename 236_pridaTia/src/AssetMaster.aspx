<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AssetMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Master</title>
</head>
<body>
    <form id="frmAssetMaster" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblAssetName" runat="server" Text="Asset Name :" />
        <asp:TextBox ID="txtAssetName" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Asset Alias :" />
        <asp:TextBox ID="txtAssetAlias" runat="server" />
        <asp:Label ID="lblAssetType" runat="server" Text="Asset Type :" />
        <asp:DropDownList ID="ddlAssetType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgAssetMaster" />
            <asp:DataGrid ID="dgAssetMaster" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgAssetMaster" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgAssetMaster" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
