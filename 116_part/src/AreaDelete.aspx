<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAreaDelete" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Delete</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Area" />
        <asp:DropDownList ID="ddlAreaDelete" runat="server" />
        <asp:Button ID="btnNext" runat="server" Text="Next" />
        <asp:Button ID="btnBack" runat="server" Text="Back" />
    </form>
</body>
</html>
