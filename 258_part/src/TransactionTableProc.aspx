<%@ Page Language="C#" AutoEventWireup="true" Inherits="TransactionTableProc" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Invoice Enquiry</title></head>
<body>
    <form id="form1" runat="server">
        Dealer <asp:TextBox ID="txtDealerName" runat="server" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        Franchise <asp:DropDownList ID="ddlFranchise" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        Invoice <asp:TextBox ID="txtInvoice" runat="server" />
        Item Code <asp:TextBox ID="txtItemCode" runat="server" />
        Customer Code <asp:TextBox ID="txtCustCode" runat="server" />
        <asp:Label ID="lblCustERPCode" runat="server" /> <asp:TextBox ID="txtCustERPCode" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblErrormsg" runat="server" />
        <asp:DataGrid ID="dgInvoiceDetails" runat="server" />
    </form>
</body>
</html>
