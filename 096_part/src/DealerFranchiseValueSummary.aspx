<%@ Page Language="C#" AutoEventWireup="true" Inherits="DealerFranchiseValueSummary" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dealer Franchisewise Value Summary</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:CheckBox ID="chkValidatedDealer" runat="server" Text="Validated Dealer Only" AutoPostBack="true" OnCheckedChanged="chkValidatedDealer_CheckedChanged" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" OnItemDataBound="dgReport_ItemDataBound" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
