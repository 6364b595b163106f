<%@ Page Language="C#" AutoEventWireup="true" Inherits="ProductPromotionMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Product Promotion Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblICode" runat="server" />
        <asp:ListBox ID="cboProduct" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgItemLink" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgItemLink" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="distributor" />
                <asp:BoundColumn DataField="DistributorId" Visible="false" />
                <asp:BoundColumn DataField="Code" />
                <asp:BoundColumn DataField="Name" />
                <asp:BoundColumn DataField="fromdate" HeaderText="From Date" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgItemLink" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgItemLink" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
