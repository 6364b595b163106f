<%@ Page Language="C#" AutoEventWireup="true" Inherits="DailySalesReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Daily Sales Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblArea" runat="server" />
        <asp:DropDownList ID="ddlArea" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" />
        Month :
        <asp:DropDownList ID="ddlMonth" runat="server">
            <asp:ListItem Value="0" Text="Select Month" />
            <asp:ListItem Value="1" Text="January" />
            <asp:ListItem Value="2" Text="February" />
            <asp:ListItem Value="3" Text="March" />
            <asp:ListItem Value="4" Text="April" />
            <asp:ListItem Value="5" Text="May" />
            <asp:ListItem Value="6" Text="June" />
            <asp:ListItem Value="7" Text="July" />
            <asp:ListItem Value="8" Text="August" />
            <asp:ListItem Value="9" Text="September" />
            <asp:ListItem Value="10" Text="October" />
            <asp:ListItem Value="11" Text="November" />
            <asp:ListItem Value="12" Text="December" />
        </asp:DropDownList>
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="Export_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
