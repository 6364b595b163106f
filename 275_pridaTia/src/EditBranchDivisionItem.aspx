<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.EditBranchDivisionItem" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Edit Branch Division Item</title>
</head>
<body>
    <form id="frmEditBranch" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblBranchName" runat="server" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:Label ID="lblItemName" runat="server" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="cmbDivision" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
