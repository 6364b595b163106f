<%@ Page Language="C#" AutoEventWireup="true" Inherits="DivisionSelection" %>
<!DOCTYPE html>
<html>
<head>
    <title>Division Selection</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlItemType" runat="server" />
        <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
