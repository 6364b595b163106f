<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExecutiveExcelTemplate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Executive Excel Template</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:Button ID="btnExcel" runat="server" Text="Generate Excel" OnClick="btnExcel_Click" />
    </form>
</body>
</html>
