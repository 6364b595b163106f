<%@ Page Language="C#" AutoEventWireup="true" Inherits="TransactionTable" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head><title>Transaction Table</title></head>
<body>
    <form id="form1" runat="server">
        Dealer <asp:TextBox ID="txtDealerName" runat="server" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        Invoice <asp:TextBox ID="txtInvoice" runat="server" />
        Item Code <asp:TextBox ID="txtItemCode" runat="server" />
        Customer Code <asp:TextBox ID="txtCustCode" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrormsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgInvoiceDetails" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgInvoiceDetails" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgInvoiceDetails" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgInvoiceDetails" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
    </form>
</body>
</html>
