<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AddNewTile" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add New Tile</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:DropDownList ID="ddlTile" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTile_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlSubMenu" runat="server" />
        <asp:TextBox ID="txtPageName" runat="server" />
        <asp:TextBox ID="txtPageAlias" runat="server" />
        <asp:TextBox ID="txtMenuDesc" runat="server" />
        <asp:TextBox ID="txtUrl" runat="server" />
        <asp:DropDownList ID="ddlColorTile" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlColorTile_SelectedIndexChanged" />
        <asp:TextBox ID="txtSelectedColor" runat="server" />
        <asp:FileUpload ID="ImgUpload" runat="server" />
        <asp:CheckBox ID="chkIsFavourite" runat="server" />
        <asp:CheckBox ID="chkIsOperationsRights" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Add" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="lblErr" runat="server" />
    </form>
</body>
</html>
