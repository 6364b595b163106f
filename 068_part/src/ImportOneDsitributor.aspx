<%@ Page Language="C#" AutoEventWireup="false" Inherits="ImportOneDsitributor" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import One Distributor</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Import" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
