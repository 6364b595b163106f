<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.PostLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Post Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Button ID="btnPostLink" runat="server" Text="Post Link" OnClick="btnPostLink_Click" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
