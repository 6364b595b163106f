<%@ Page Language="C#" AutoEventWireup="true" Inherits="PasswordXMLsettings" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Password Policy Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        Minimum length: <asp:TextBox ID="txtMinLength" runat="server" />
        Maximum length: <asp:TextBox ID="txtMaxLength" runat="server" />
        <asp:CheckBox ID="ChkMinDigitAllowed" runat="server" Text="Digit essential" />
        <asp:CheckBox ID="ChkUpperCaseEssential" runat="server" Text="Upper case essential" />
        <asp:CheckBox ID="ChkLowerCaseEccential" runat="server" Text="Lower case essential" />
        Special characters allowed: <asp:TextBox ID="txtSpecialCharAllowedList" runat="server" />
        <asp:Button ID="btnAddUpdate" runat="server" OnClick="btnAddUpdate_Click" />
        <asp:Label ID="lblError" runat="server" />
    </form>
</body>
</html>
