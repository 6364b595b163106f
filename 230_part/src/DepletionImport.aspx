<%@ Page Language="C#" AutoEventWireup="true" Inherits="DepletionImport" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Depletion Import</title>
</head>
<body>
    <form id="Form1" runat="server">
        <div>
            <asp:FileUpload ID="fupImportExcel" runat="server" />
            <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
            <br />
            <asp:Label ID="errLbl" runat="server" ForeColor="Red"></asp:Label>
            <asp:Label ID="lblMessage" runat="server"></asp:Label>
        </div>
    </form>
</body>
</html>
