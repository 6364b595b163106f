<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeRate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Scheme Rate</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:DropDownList ID="ddlSchemeDist" runat="server" />
        <asp:Button ID="btnSchemeDist" runat="server" Text="Show" OnClick="btnSchemeDist_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
