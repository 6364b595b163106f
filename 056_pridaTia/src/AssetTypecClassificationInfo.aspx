<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AssetTypecClassificationInfo" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Type Classification</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblAssetType" runat="server" Text="Asset Type :" />
        <asp:DropDownList ID="ddlAssetType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAssetType_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlClassification" runat="server" />
        <asp:Button ID="btnAddNew" runat="server" Text="Add New" OnClick="btnAddNew_Click" />
        <asp:DataGrid ID="dgBrand" runat="server" OnDeleteCommand="dgBrand_DeleteCommand" />
        <asp:Button ID="btAdd" runat="server" Text="Save" Enabled="false" OnClick="btAdd_Click" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" Enabled="false" />
        <asp:Button ID="btCancel" runat="server" Text="Close" OnClick="btCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
