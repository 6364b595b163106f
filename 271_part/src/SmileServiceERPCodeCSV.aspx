<%@ Page Language="C#" AutoEventWireup="true" Inherits="SmileServiceERPCodeCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Smile Service ERP Code CSV</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:GridView ID="gvSmileServiceERPCodeCSV" runat="server" />
    </form>
</body>
</html>
