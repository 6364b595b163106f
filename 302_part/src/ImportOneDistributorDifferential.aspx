<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportOneDistributorDifferential" %>
<!DOCTYPE html>
<html>
<head>
    <title>Import One Distributor Differential</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Import" Enabled="false" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
        <asp:DataGrid ID="dgIssueGridOld" runat="server" />
    </form>
</body>
</html>
