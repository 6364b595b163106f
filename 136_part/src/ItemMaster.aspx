<%@ Page Language="C#" AutoEventWireup="false" Inherits="ItemMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name" /> <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" /> <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Label ID="lblBrand" runat="server" /> <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblFlavour" runat="server" /> <asp:DropDownList ID="ddlFlavour" runat="server" />
        <asp:Label ID="lblItemSize" runat="server" /> <asp:DropDownList ID="ddlItemSize" runat="server" />
        <asp:Label ID="lblItemClass" runat="server" /> <asp:DropDownList ID="ddlItemClass" runat="server" />
        <asp:Label ID="lblItemType" runat="server" /> <asp:DropDownList ID="ddlItemType" runat="server" />
        <asp:Label ID="lblItemGroup" runat="server" /> <asp:DropDownList ID="ddlItemGrp" runat="server" />
        <asp:CheckBox ID="chkOwnItem" runat="server" Text="Own Items" AutoPostBack="true" OnCheckedChanged="chkOwnItem_CheckedChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <a id="AItemDetails" runat="server" href="ItemDetails.aspx?Id=">Add</a>
        <a id="AHierarchylevel" runat="server" href="Hierarchylevel.aspx">Add</a>
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgItem" />
            <asp:DataGrid ID="dgItem" runat="server" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgItem" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgItem" />
        </div>
    </form>
</body>
</html>
