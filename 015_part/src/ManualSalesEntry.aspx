<%@ Page Language="C#" AutoEventWireup="false" Inherits="ManualSalesEntry" %>
<!DOCTYPE html>
<html>
<head>
    <title>Manual Sales Entry</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnAddDistributor" runat="server" Text="New Distributor" UseSubmitBehavior="false" />
        <asp:TextBox ID="txtVoucherNo" runat="server" />
        <asp:TextBox ID="txtVoucherDate" runat="server" />
        <asp:DropDownList ID="ddlCustomer" runat="server" />
        <asp:Button ID="btnAddCustomer" runat="server" Text="New Customer" UseSubmitBehavior="false" />
        <asp:TextBox ID="txtCustomer" runat="server" />
        <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Button ID="btnAddItem" runat="server" Text="New Item" UseSubmitBehavior="false" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:TextBox ID="txtSaleQty" runat="server" />
        <asp:TextBox ID="txtFreeQty" runat="server" />
        <asp:TextBox ID="txtChalanNo" runat="server" />
        <asp:TextBox ID="txtChalanDate" runat="server" />
        <asp:TextBox ID="txtPrToStock" runat="server" />
        <asp:TextBox ID="txtExpiryDate" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Save" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
