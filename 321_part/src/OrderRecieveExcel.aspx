<%@ Page Language="C#" AutoEventWireup="true" Inherits="OrderRecieveExcel" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Order Received Excel</title>
</head>
<body>
    <form id="form1" runat="server">
        Distributor
        <asp:DropDownList ID="ddlStockSales" runat="server" />
        Date
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_Click" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
        <asp:Label ID="lblMsg" runat="server" />
    </form>
</body>
</html>
