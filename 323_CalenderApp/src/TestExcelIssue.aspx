<%@ Page Language="C#" AutoEventWireup="true" Inherits="TestExcelIssue" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Test Excel Issue</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="TextBox1" runat="server" />
        <asp:TextBox ID="TextBox2" runat="server" Text="." />
        <asp:CheckBoxList ID="CheckBoxList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="check_changed" />
    </form>
</body>
</html>
