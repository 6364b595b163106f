<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorsPerformanceYTD" %>
<!DOCTYPE html>
<html>
<head><title>Distributors Performance YTD</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
