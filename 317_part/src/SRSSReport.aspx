<%@ Page Language="C#" AutoEventWireup="true" Inherits="SRSSReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>SRSS Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblOutputIn" runat="server" Text="Output In" /> <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Label ID="lblNoOfMonths" runat="server" Text="No. Of Months" /> <asp:TextBox ID="txtNMonths" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server" Visible="false">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem Selected="True">Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" Visible="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblResult" runat="server" />
    </form>
</body>
</html>
