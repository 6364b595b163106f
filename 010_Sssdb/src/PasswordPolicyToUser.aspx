<%@ Page Language="C#" AutoEventWireup="true" Inherits="PasswordPolicyToUser" %>
<!DOCTYPE html>
<html>
<head>
    <title>Password Policy</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMinandMaxLengh" runat="server" /><br />
        <asp:Label ID="lblFirstMessage" runat="server" /><br />
        <asp:Label ID="lblforNumberLength" runat="server" /><br />
        <asp:Label ID="lblForUppcaseLength" runat="server" /><br />
        <asp:Label ID="lblForLowcaseLength" runat="server" /><br />
        <asp:Label ID="lblForSpecialCharAllowed" runat="server" /><br />
        <asp:Label ID="lblForspecialCharLength" runat="server" />
    </form>
</body>
</html>
