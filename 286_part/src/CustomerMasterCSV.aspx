<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerMasterCSV" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Customer Master CSV</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:FileUpload ID="FileUpload" runat="server" />
        <asp:Button ID="btnReadExcel" runat="server" Text="Validate" OnClick="btnReadExcel_Click" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Create CSV" OnClick="btnCreateCSV_Click" Visible="false" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" Visible="false" />
        <asp:Label ID="successLabel" runat="server" />
    </form>
</body>
</html>
