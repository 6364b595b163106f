<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.Comments" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Comments</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:GridView ID="grdComments" runat="server" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
