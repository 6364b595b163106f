<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAreaTree" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Area Tree</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblLevel" runat="server" Text="Level" />
        <asp:DropDownList ID="ddlLevel" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnTree" runat="server" Text="Tree" />
        <asp:Button ID="btnAreaLevel" runat="server" Text="Levels" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdAreaTree" />
            <asp:DataGrid ID="grdAreaTree" runat="server" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdAreaTree" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdAreaTree" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" />
    </form>
</body>
</html>
