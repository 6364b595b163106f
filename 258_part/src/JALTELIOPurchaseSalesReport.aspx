<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIOPurchaseSalesReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Purchase And Sales Index Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblRegion" runat="server" Text="Region" />
        <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:Label ID="lblFranchise" runat="server" Text="Franchise" />
        <asp:DropDownList ID="ddlFranchise" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFranchise_SelectedIndexChanged" />
        <asp:Label ID="lblDealer" runat="server" Text="Dealer" />
        <asp:DropDownList ID="ddlDealer" runat="server" />
        <asp:Label ID="lblMajor" runat="server" Text="Major" />
        <asp:DropDownList ID="ddlMajor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMajor_SelectedIndexChanged" />
        <asp:Label ID="lblMinor" runat="server" Text="Minor" />
        <asp:DropDownList ID="ddlMinor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMinor_SelectedIndexChanged" />
        <asp:Label ID="lblSKU" runat="server" Text="SKU" />
        <asp:DropDownList ID="ddlSKU" runat="server" />
        <asp:Label ID="lblOutputIn" runat="server" Text="Output In" />
        <asp:DropDownList ID="ddlOutputIn" runat="server" />
        <asp:Label ID="lblMonth" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblYear" runat="server" Text="Year" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Label ID="lblStatus" runat="server" Text="Status" Visible="false" />
        <asp:DropDownList ID="ddlStatus" runat="server" Visible="false" OnSelectedIndexChanged="ddlStatus_SelectedIndexChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
        <asp:Label ID="lblErrormsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgItem" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgItem" runat="server" AutoGenerateColumns="true" PagerStyle-Visible="false" OnItemCreated="dgItem_ItemCreated" OnPreRender="dgItem_PreRender" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgItem" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgItem" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
