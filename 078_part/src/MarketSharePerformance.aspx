<%@ Page Language="C#" AutoEventWireup="true" Inherits="MarketSharePerformance" %>
<!DOCTYPE html>
<html>
<head>
    <title>Market Share Performance</title>
</head>
<body>
    <form id="frmMarketSharePerformance" runat="server">
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Export" OnClick="btnExportToExcel_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to favourites" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
