<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddEditNode" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Node</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" OnClick="btnAdd_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" Enabled="false" OnClick="btnEdit_Click" />
        <asp:Button ID="btnExit" runat="server" Text="Exit" OnClick="btnExit_Click" />
    </form>
</body>
</html>
