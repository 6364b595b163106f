<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixTemplates" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Templates</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMonth" runat="server" Text="Stock And Sales" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_click" />
        <asp:Button ID="btnDownloadStockSale" runat="server" Text="Download" OnClick="btnDownloadStockSale_Click" />
        <asp:Label ID="lblSalesExcel" runat="server" Text="Sales" />
        <asp:Button ID="btnSalesExcel" runat="server" Text="Create Excel" OnClick="btnSalesExcel_Click" />
        <asp:Button ID="btnDownloadSale" runat="server" Text="Download" OnClick="btnDownloadSale_Click" />
        <asp:Label ID="lblDumpReport" runat="server" Text="Dump Report" />
        <asp:Button ID="btnDumpExcel" runat="server" Text="Create Excel" OnClick="btnDumpExcel_Click" />
        <asp:Button ID="btnDownloadDump" runat="server" Text="Download" OnClick="btnDownloadDump_Click" />
        <asp:Label ID="lblerrCreate" runat="server" />
        <asp:Label ID="lblMessageCreate" runat="server" />
    </form>
</body>
</html>
