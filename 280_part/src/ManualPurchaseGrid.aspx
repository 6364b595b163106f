<%@ Page Language="C#" AutoEventWireup="false" Inherits="ManualPurchaseGrid" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Manual Purchase</title>
    <script type="text/javascript">
        function AddPurchase() {
            window.open('ManualPurchaseEntry.aspx?id=&FromDate=' + encodeURIComponent(document.getElementById('txtFromDate').value)
                + '&ToDate=' + encodeURIComponent(document.getElementById('txtToDate').value), 'insert', 'status=no,scrollbars=1,width=600,height=400');
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <input type="button" id="btnAdd" value="Add" onclick="AddPurchase()" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Excel" Visible="false" />
        <asp:Button ID="Text" runat="server" Text="Text" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgManualPurchase" Visible="false" />
        <asp:DataGrid ID="dgManualPurchase" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:HyperLinkColumn DataTextField="VoucherNumber" HeaderText="Voucher No" DataNavigateUrlField="Id"
                    DataNavigateUrlFormatString="javascript:void(window.open('ManualPurchaseEntry.aspx?id={0}','edit','status=no,scrollbars=1,width=600,height=400'))" />
                <asp:BoundColumn DataField="DistributorName" HeaderText="Distributor" />
                <asp:BoundColumn DataField="VoucherDate" HeaderText="Voucher Date" />
                <asp:BoundColumn DataField="ItemName" HeaderText="Item" />
                <asp:BoundColumn DataField="SupplierName" HeaderText="Supplier" />
                <asp:BoundColumn DataField="PurchaseQuantity" HeaderText="Purchase Qty" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgManualPurchase" Visible="false" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgManualPurchase" Visible="false" />
    </form>
</body>
</html>
