<%@ Page Language="C#" AutoEventWireup="false" Inherits="AddNewProduct" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Add Product</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" EnableClientScript="false" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter the alias" EnableClientScript="false" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent" />
        <asp:DropDownList ID="ddlParent" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlParent_SelectedIndexChanged" />
        <asp:Label ID="lblLevel" runat="server" Text="Level" />
        <asp:Label ID="lblLevelName" runat="server" />
        <asp:DropDownList ID="ddlLevel" runat="server" Visible="false" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" Visible="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
