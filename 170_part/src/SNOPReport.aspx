<%@ Page Language="C#" AutoEventWireup="true" Inherits="SNOPReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>SNOP Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Criteria <asp:DropDownList ID="ddlCriteria" runat="server">
            <asp:ListItem Value="BRAND" Text="Brand" />
            <asp:ListItem Value="ITEM" Text="Item" />
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
