<%@ Page Language="C#" AutoEventWireup="true" Inherits="DefaultDistributorCsv" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Default Distributor CSV</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblPath" runat="server" Text="Select CSV File" />
        <asp:FileUpload ID="Uploader" runat="server" />
        <asp:Button ID="btnInsert" runat="server" Text="Upload" OnClick="btnInsert_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
