<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistilleryDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distillery Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" Text="*" />
        <asp:Label ID="lblAddress" runat="server" Text="Address" />
        <asp:TextBox ID="txtAddress" runat="server" />
        <asp:Label ID="lblPin" runat="server" Text="Pin" />
        <asp:TextBox ID="txtPin" runat="server" />
        <asp:RequiredFieldValidator ID="rfvPin" runat="server" ControlToValidate="txtPin" ErrorMessage="Enter Pin" Text="*" />
        <asp:Label ID="lblPhone" runat="server" Text="Phone" />
        <asp:TextBox ID="txtPhone" runat="server" />
        <asp:Label ID="lblFax" runat="server" Text="Fax" />
        <asp:TextBox ID="txtFax" runat="server" />
        <asp:Label ID="lblLogin" runat="server" Text="Login" />
        <asp:TextBox ID="txtLogin" runat="server" />
        <asp:Label ID="lblPassword" runat="server" Text="Password" />
        <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <asp:Label ID="lblBranch" runat="server" Text="Branch" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Button ID="btnAddBranch" runat="server" Text="Add Branch" CausesValidation="false" OnClick="btnAddBranch_Click" />
        <asp:RequiredFieldValidator ID="rfvBranch" runat="server" ControlToValidate="ddlBranch" InitialValue="Select Branch" ErrorMessage="Select Branch" Text="*" />
        <asp:Label ID="lblArea" runat="server" Text="Area" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnGetTree" runat="server" Text="..." CausesValidation="false" OnClientClick="return false;" />
        <asp:DropDownList ID="ddlArea" runat="server" Visible="false" />
        <asp:RequiredFieldValidator ID="rfvArea" runat="server" ControlToValidate="txtAreaID" ErrorMessage="Select Area" Text="*" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="rfvAlias" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter Alias" Text="*" />
        <asp:Label ID="lblConPer" runat="server" Text="Contact Person" />
        <asp:TextBox ID="txtContactPerson" runat="server" />
        <asp:RequiredFieldValidator ID="rfvContactPerson" runat="server" ControlToValidate="txtContactPerson" ErrorMessage="Enter Contact Person" Text="*" />
        <asp:Label ID="lblEmail" runat="server" Text="Email" />
        <asp:TextBox ID="txtEmail" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:RequiredFieldValidator ID="rfvERPCode" runat="server" ControlToValidate="txtERPCode" ErrorMessage="Enter ERP Code" Text="*" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" Checked="true" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" CausesValidation="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
