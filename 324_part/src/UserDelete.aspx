<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmUserDelete" %>
<!DOCTYPE html>
<html>
<head>
    <title>User Delete</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="User" />
        <asp:DropDownList ID="ddlUserDelete" runat="server" />
        <asp:Button ID="btnNext" runat="server" Text="Next" />
        <asp:Button ID="btnBack" runat="server" Text="Back" />
    </form>
</body>
</html>
