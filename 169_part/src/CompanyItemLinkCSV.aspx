<%@ Page Language="C#" AutoEventWireup="true" Inherits="CompanyItemLinkCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Company Item Link CSV</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Button ID="btnExportToCSV" runat="server" Text="Export To CSV" OnClick="btnExportToCSV_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
        <asp:GridView ID="gvItemLinkCSV" runat="server" />
    </form>
</body>
</html>
