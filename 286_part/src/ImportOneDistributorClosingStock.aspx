<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportOneDistributorClosingStock" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import One Distributor Closing Stock</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Visible="false" />
        <asp:DropDownList ID="ddlDistributor" runat="server" Visible="false" />
        <asp:Button ID="btnImport" runat="server" Text="Import" Enabled="false" />
        <asp:Button ID="btnImportAll" runat="server" Text="Import All" OnClick="btnImportAll_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblMessage1" runat="server" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
