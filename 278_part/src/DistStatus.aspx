<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistStatus" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Status</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDateMessage" runat="server" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourite" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" />
        <asp:Button ID="btnText" runat="server" Text="Export To Text" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributorStatus" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributorStatus" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributorStatus" />
        <asp:DataGrid ID="dgDistributorStatus" runat="server" AutoGenerateColumns="true" PagerStyle-Visible="false" />
    </form>
</body>
</html>
