<%@ Page Language="C#" AutoEventWireup="true" Inherits="AdminPasswordReset" %>
<!DOCTYPE html>
<html>
<head>
    <title>Admin Password Reset</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblSuccessMessage" runat="server" ForeColor="Green" />
        <asp:Label ID="lblErrorMessage" runat="server" ForeColor="Red" />
        Access For :
        <asp:DropDownList ID="cmbAccessFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbAccessFor_SelectedIndexChanged" />
        <asp:Label ID="lblName" runat="server" Text="User:" />
        <asp:DropDownList ID="ddlUsers" runat="server" />
        <asp:RadioButtonList ID="RadioButtonListOption" runat="server">
            <asp:ListItem Value="1" Text="Reset Password" Selected="True" />
            <asp:ListItem Value="2" Text="Reset Whole Module" />
        </asp:RadioButtonList>
        <asp:Button ID="btnSave" runat="server" Text="Reset Password" OnClick="btnSave_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
    </form>
</body>
</html>
