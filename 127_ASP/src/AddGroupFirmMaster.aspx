<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddGroupFirmMaster" %>
<!DOCTYPE html>
<html>
<head>
    <title>Group Firm Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        Name <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
