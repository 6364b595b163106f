<%@ Page Language="C#" AutoEventWireup="true" Inherits="InvoiceDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Invoice Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" />
        <asp:Label ID="lblInvoiceNo" runat="server" />
        <asp:Label ID="lblInvoiceDate" runat="server" />
        <asp:Label ID="lblCustName" runat="server" />
        <asp:Label ID="lblAddress" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <asp:Label ID="lblMaxLastEditDate" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgInvoice" runat="server" />
        <asp:Label ID="lblTotalText" runat="server" />
        <asp:Button ID="btnHistory" runat="server" Text="History" OnClick="btnHistory_Click" />
        <asp:DataGrid ID="dgHistroy" runat="server" />
    </form>
</body>
</html>
