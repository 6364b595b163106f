<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIODealerSales" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dealer wise Sales value</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        Period <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
            <asp:ListItem>Current Month</asp:ListItem>
            <asp:ListItem>Current FY</asp:ListItem>
            <asp:ListItem>Last Month</asp:ListItem>
            <asp:ListItem>Last FY</asp:ListItem>
            <asp:ListItem>Current Week</asp:ListItem>
            <asp:ListItem>Last Week</asp:ListItem>
            <asp:ListItem>Period wise</asp:ListItem>
            <asp:ListItem>Custom Period</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="lblFromDt" runat="server" />
        To <asp:TextBox ID="lblToDt" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
