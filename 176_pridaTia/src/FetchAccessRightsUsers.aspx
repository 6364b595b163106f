<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.FetchAccessRightsUsers" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Fetch Access Rights</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        Fetch access rights from <asp:DropDownList ID="ddlUser" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
