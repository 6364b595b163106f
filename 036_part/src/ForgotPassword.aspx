<%@ Page Language="C#" AutoEventWireup="true" Inherits="ForgotPassword" %>
<!DOCTYPE html>
<html>
<head>
    <title>Forgot Password</title>
</head>
<body>
    <form id="form1" runat="server">
        Security Question <asp:DropDownList ID="ddlForgotPass" runat="server" />
        Answer <asp:TextBox ID="Txtanswer" runat="server" />
        <asp:Label ID="lblmessage" runat="server" />
        <asp:Button ID="btnSubmitForgotPass" runat="server" Text="Submit" OnClick="btnSubmitForgotPass_Click" />
        <asp:Button ID="btnResetForgotPass" runat="server" Text="Reset" OnClick="btnResetForgotPass_Click" />
        <asp:Button ID="btnCancle" runat="server" Text="Cancel" OnClick="btnCancle_Click" />
    </form>
</body>
</html>
