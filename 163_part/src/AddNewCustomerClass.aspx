<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAddNewCustomerClass" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Class</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" Text="Customer Class" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" EnableClientScript="false" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator15" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter the alias" EnableClientScript="false" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Save" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
    </form>
</body>
</html>
