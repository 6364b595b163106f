<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Report</title>
</head>
<body>
    <form id="form1" runat="server">
        Financial Year <asp:DropDownList ID="cmbFinYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbFinYear_SelectedIndexChanged" />
        Scheme <asp:DropDownList ID="cmbScheme" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbScheme_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnOutletDetails" runat="server" Text="Outlet Wise Details" OnClick="btnOutletDetails_Click" />
        <asp:Button ID="btnSummury" runat="server" Text="Distributor Summary" OnClick="btnSummury_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnExportText" runat="server" Text="Export To Text" OnClick="btnExportText_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblRegularScheme" runat="server" Text="Regular Scheme" />
        <asp:DataGrid ID="dgSchemeReport" runat="server" OnItemDataBound="dgSchemeReport_ItemDataBound" />
        <asp:Label ID="lblFreeItem" runat="server" Text="Free Items" />
        <asp:DataGrid ID="dgSchemeFree" runat="server" OnItemDataBound="dgSchemeFree_ItemDataBound" />
        <asp:Label ID="lblExceptional" runat="server" Text="Exceptions" Visible="false" />
        <asp:DataGrid ID="dgException" runat="server" OnItemDataBound="dgException_ItemDataBound" />
    </form>
</body>
</html>
