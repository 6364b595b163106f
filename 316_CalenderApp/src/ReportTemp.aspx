<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportTempPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>Report Criteria Tables</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Table" />
        <asp:GridView ID="dgtable" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="Users" />
        <asp:GridView ID="dgUserMst" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="Items" />
        <asp:GridView ID="dgItemMst" runat="server" />
        <asp:Label ID="Label4" runat="server" Text="Customer Areas" />
        <asp:GridView ID="dgCustAreaMst" runat="server" />
        <asp:Label ID="Label5" runat="server" Text="Distributor Areas" />
        <asp:GridView ID="dgDistAreaMst" runat="server" />
    </form>
</body>
</html>
