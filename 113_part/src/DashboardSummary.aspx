<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardSummary" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Summary</title>
</head>
<body>
    <form id="form1" runat="server">
        Month <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        Brand <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        Size <asp:DropDownList ID="ddlItemSize" runat="server" />
        Outlet Type <asp:DropDownList ID="ddlOutletType" runat="server" />
        ON/OFF <asp:DropDownList ID="ddlOnOff" runat="server" />
        CDOS <asp:DropDownList ID="ddlCDOS" runat="server" />
        <asp:CheckBox ID="chkContract" runat="server" Text="Contracted" />
        Promotion <asp:DropDownList ID="ddlPromotion" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
