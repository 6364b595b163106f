<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.PriceListMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Price List Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name" AssociatedControlID="txtName" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgPriceList" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgPriceList" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgPriceList" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgPriceList" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
