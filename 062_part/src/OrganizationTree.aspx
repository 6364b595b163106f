<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmOrganizationTree" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Organization Tree</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblOrganizationLevel" runat="server" Text="Organization Level" />
        <asp:DropDownList ID="ddlAutoOrganizationLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAutoOrganizationLevel_SelectedIndexChanged" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:TextBox ID="txtLogin" runat="server" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdOrgTree" />
        <asp:DataGrid ID="grdOrgTree" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdOrgTree" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdOrgTree" />
    </form>
</body>
</html>
