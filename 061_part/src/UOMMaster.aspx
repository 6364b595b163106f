<%@ Page Language="C#" AutoEventWireup="false" Inherits="UOMMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>UOM Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblUomName" runat="server" Text="UOM Name" />
        <asp:TextBox ID="txtUOMName" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgUOM" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgUOM" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgUOM" />
        <asp:DataGrid ID="dgUOM" runat="server" />
    </form>
</body>
</html>
