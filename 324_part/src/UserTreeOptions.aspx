<%@ Page Language="C#" AutoEventWireup="false" Inherits="UserTreeOptions" %>
<!DOCTYPE html>
<html>
<head>
    <title>User Tree Options</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rdoUserOptions" runat="server" AutoPostBack="true">
            <asp:ListItem Value="0">Split</asp:ListItem>
            <asp:ListItem Value="1">Merge</asp:ListItem>
            <asp:ListItem Value="2">Delete</asp:ListItem>
        </asp:RadioButtonList>
    </form>
</body>
</html>
