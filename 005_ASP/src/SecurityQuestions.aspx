<%@ Page Language="C#" AutoEventWireup="true" Inherits="SecurityQuestions" %>
<!DOCTYPE html>
<html>
<head>
    <title>Security Question</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblQuestionset" runat="server" />
        <asp:DropDownList ID="DDLSecurityQuestion" runat="server" />
        <asp:TextBox ID="Txtanswer" runat="server" />
        <asp:Button ID="btnTabPan_ForgotPassSubmit" runat="server" Text="Submit" OnClick="btnTabPan_ForgotPassSubmit_Click" />
        <asp:Button ID="btnTabPan_ForgotPassReset" runat="server" Text="Reset" OnClick="btnTabPan_ForgotPassReset_Click" />
        <asp:Button ID="btnCancle" runat="server" Text="Cancel" OnClick="btnCancle_Click" />
        <asp:Label ID="lblForgotMessage" runat="server" />
    </form>
</body>
</html>
