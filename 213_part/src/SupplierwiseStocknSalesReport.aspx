<%@ Page Language="C#" AutoEventWireup="true" Inherits="SupplierwiseStocknSalesReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Supplier Wise Stock And Sales Report</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:CheckBox ID="chkAllDistributor" runat="server" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:Label ID="lbldist" runat="server" />
        <asp:TextBox ID="txt_Distributor" runat="server" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_Distributor" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="3" OnClientItemSelected="DistributorSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_Distributor" />
        <asp:Button ID="btnAddCriteria" runat="server" Text="Add" OnClick="btnAddCriteria_Click" />
        <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove" OnClick="btnRemoveCriteria_Click" />
        <asp:ListBox ID="lstGroup" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblTodate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblUOM" runat="server" Text="Output In" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Excel" OnClick="btnExport_Click" />
        <asp:Label ID="lblError" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgStockNSales" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgStockNSales" runat="server" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgStockNSales" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgStockNSales" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
