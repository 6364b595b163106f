<%@ Page Language="C#" AutoEventWireup="true" Inherits="TSMUniverseTarget" %>
<!DOCTYPE html>
<html>
<head>
    <title>TSM Universe Target</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:Button ID="btnGenerate" runat="server" Text="Generate Template" OnClick="btnGenerate_Click" />
        <a href="WODTarget/TSMUniverse.xls">TSMUniverse.xls</a>
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
    </form>
</body>
</html>
