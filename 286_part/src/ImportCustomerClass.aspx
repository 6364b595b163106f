<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportCustomerClass" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Customer Class</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Select File" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnExcelToDB" runat="server" Text="Import" OnClick="btnExcelToDB_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
