<%@ Page Language="C#" AutoEventWireup="false" Inherits="ManualPurchaseEntry" %>
<!DOCTYPE html>
<html>
<head><title>Manual Purchase Entry</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblErrorMsg" runat="server" />
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" /> <asp:Button ID="btnAddDistributor" runat="server" Text="New" UseSubmitBehavior="false" />
        Voucher No <asp:TextBox ID="txtVoucherNo" runat="server" />
        Voucher Date <asp:TextBox ID="txtVoucherDate" runat="server" />
        Supplier <asp:DropDownList ID="ddlSupplier" runat="server" /> <asp:Button ID="btnAddSupplier" runat="server" Text="New" UseSubmitBehavior="false" />
        Supplier Code <asp:TextBox ID="txtSupplier" runat="server" />
        Bill No <asp:TextBox ID="txtBillNo" runat="server" />
        Bill Date <asp:TextBox ID="txtBillDate" runat="server" />
        Item <asp:DropDownList ID="ddlItem" runat="server" /> <asp:Button ID="btnAddItem" runat="server" Text="New" UseSubmitBehavior="false" />
        Item Code <asp:TextBox ID="txtItemCode" runat="server" />
        Purchase Qty <asp:TextBox ID="txtPurchaseQty" runat="server" />
        Free Qty <asp:TextBox ID="txtFreeQty" runat="server" />
        Price to Stockist <asp:TextBox ID="txtPrToStock" runat="server" />
        Expiry Date <asp:TextBox ID="txtExpiryDate" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
