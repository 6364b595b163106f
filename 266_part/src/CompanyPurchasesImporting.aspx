<%@ Page Language="C#" AutoEventWireup="false" Inherits="CompanyPurchasesImporting" %>
<!DOCTYPE html>
<html>
<head>
    <title>Company Purchases Importing</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:FileUpload ID="fupImportCSV" runat="server" />
        <asp:Button ID="btnExecute" runat="server" Text="Import" OnClick="btnExecute_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblProgressMessage" runat="server" />
    </form>
</body>
</html>
