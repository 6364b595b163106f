<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExportReportWithExcelObject" %>
<!DOCTYPE html>
<html>
<head>
    <title>Export Report With Excel Object</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="Button1" runat="server" Text="Export" OnClick="Button1_Click" />
    </form>
</body>
</html>
