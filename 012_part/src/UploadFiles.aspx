<%@ Page Language="C#" AutoEventWireup="true" Inherits="UploadFiles" %>
<!DOCTYPE html>
<html>
<head>
    <title>Upload Files</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <input type="file" id="File1" name="File1" multiple="multiple" />
        <asp:Button ID="btnUploadMulti" runat="server" Text="Upload" OnClick="btnUploadMulti_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="lblError" runat="server" />
    </form>
</body>
</html>
