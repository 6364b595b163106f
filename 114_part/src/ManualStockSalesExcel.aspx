<%@ Page Language="C#" AutoEventWireup="true" Inherits="ManualStockSalesExcel" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Manual Stock Sales Excel</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlStockSales" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="From" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="To" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
    </form>
</body>
</html>
