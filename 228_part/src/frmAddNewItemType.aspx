<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAddNewItemType" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add New Item Type</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        Name: <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" Text="*" />
        Alias: <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator15" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter Alias" Text="*" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Save" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" CausesValidation="false" Visible="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
    </form>
</body>
</html>
