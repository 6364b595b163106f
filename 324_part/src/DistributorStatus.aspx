<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistributorStatus" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Status</title>
</head>
<body>
    <form id="Form1" runat="server">
        Format <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem Value="1">HTML</asp:ListItem>
            <asp:ListItem Value="2">Excel</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <asp:DataGrid ID="dgDistributorStatus" runat="server" />
    </form>
</body>
</html>
