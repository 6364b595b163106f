<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AssetTypeClassificationMapping" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Type Classification Mapping</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Asset Type :" AssociatedControlID="ddlAssetType" />
        <asp:DropDownList ID="ddlAssetType" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgBrand" />
            <asp:DataGrid ID="dgBrand" runat="server" PagerStyle-Visible="false" OnDeleteCommand="dgBrand_DeleteCommand">
                <Columns>
                    <asp:ButtonColumn CommandName="Delete" Text="Delete" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgBrand" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgBrand" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
