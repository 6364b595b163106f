<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIOInventoryStateCode" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Inventory Per State by Code</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        Date
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
        <asp:Label ID="Label2" runat="server" />
    </form>
</body>
</html>
