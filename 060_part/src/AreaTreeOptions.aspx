<%@ Page Language="C#" AutoEventWireup="false" Inherits="AreaTreeOptions" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Tree Options</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:RadioButtonList ID="rdoAreaTreeOptions" runat="server" AutoPostBack="true">
            <asp:ListItem>Area Split</asp:ListItem>
            <asp:ListItem>Area Merge</asp:ListItem>
            <asp:ListItem>Area Delete</asp:ListItem>
        </asp:RadioButtonList>
    </form>
</body>
</html>
