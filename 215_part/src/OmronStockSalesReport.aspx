<%@ Page Language="C#" AutoEventWireup="false" Inherits="OmronStockSalesReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Stock and Sales Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblregion" runat="server" Text="Region" />
        <asp:DropDownList ID="ddlregion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlregion_SelectedIndexChanged" />
        <asp:Label ID="lblstate" runat="server" Text="State" />
        <asp:DropDownList ID="ddlstate" runat="server" AutoPostBack="true" Enabled="false" OnSelectedIndexChanged="ddlstate_SelectedIndexChanged" />
        <asp:Label ID="lblcity" runat="server" Text="City" />
        <asp:DropDownList ID="ddlcity" runat="server" AutoPostBack="true" Enabled="false" OnSelectedIndexChanged="ddlcity_SelectedIndexChanged" />
        <asp:Label ID="errmsg" runat="server" ForeColor="Red" Visible="false" Text="Please select Region, State and City" />
        Distributor <asp:ListBox ID="ddldistributor" runat="server" AutoPostBack="true" Enabled="false" OnSelectedIndexChanged="ddldistributor_SelectedIndexChanged" />
        Product <asp:ListBox ID="ddlproduct" runat="server" Enabled="false" />
        Period (MM-yyyy) <asp:TextBox ID="txtperiod" runat="server" />
        <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" />
        <asp:DataGrid ID="dgItemGroup" runat="server" AllowPaging="true" AutoGenerateColumns="true" Visible="false" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgItemGroup" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgItemGroup" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgItemGroup" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
