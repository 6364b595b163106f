<%@ Page Language="C#" AutoEventWireup="true" Inherits="DuplicateCustomerMapping" %>
<!DOCTYPE html>
<html>
<head><title>Duplicate Customer Mapping</title></head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        CSV file (duplicate code, code it maps to) <asp:FileUpload ID="fileUpload" runat="server" />
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
        <asp:Label ID="lblError" runat="server" />
    </form>
</body>
</html>
