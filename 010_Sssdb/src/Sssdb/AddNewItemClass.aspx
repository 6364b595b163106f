<%@ Page Language="C#" AutoEventWireup="false" Inherits="Sssdb.frmAddNewItemClass" %>
<!DOCTYPE html>
<html>
<head>
    <title>Item Class</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="txtName" EnableClientScript="false" ErrorMessage="Name is required" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator15" runat="server" ControlToValidate="txtAlias" EnableClientScript="false" ErrorMessage="Alias is required" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Visible="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
    </form>
</body>
</html>
