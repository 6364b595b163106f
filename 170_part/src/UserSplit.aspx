<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmUserSplit" %>
<!DOCTYPE html>
<html>
<head>
    <title>User Split</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:DropDownList ID="ddlLowestUser" runat="server" />
        <asp:Button ID="btnNext" runat="server" Text="Split" CausesValidation="false" />
        <asp:Button ID="btnNext1" runat="server" Text="Next" CausesValidation="false" />
        <asp:Button ID="btnBack" runat="server" Text="Back" CausesValidation="false" />
        <asp:Label ID="Label3" runat="server" />
        <div id="pnlUser" runat="server">
            <asp:Panel ID="Panel1" runat="server">
                <asp:Label ID="lblName" runat="server" Text="Name" />
                <asp:TextBox ID="txtName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" Text="*" />
                <asp:Label ID="lblAddress" runat="server" Text="Address" />
                <asp:TextBox ID="txtAddress" runat="server" />
                <asp:Label ID="lblPin" runat="server" Text="Pin" />
                <asp:TextBox ID="txtPin" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtPin" ErrorMessage="Enter Pin" Text="*" />
                <asp:Label ID="lblTelephone" runat="server" Text="Telephone" />
                <asp:TextBox ID="txtTelephone" runat="server" />
                <asp:Label ID="lblFax" runat="server" Text="Fax" />
                <asp:TextBox ID="txtFax" runat="server" />
                <asp:Label ID="lblLogin" runat="server" Text="Login" />
                <asp:TextBox ID="txtLogin" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtLogin" ErrorMessage="Enter Login" Text="*" />
                <asp:Label ID="lblPassword" runat="server" Text="Password" />
                <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtPassword" ErrorMessage="Enter Password" Text="*" />
                <asp:Label ID="lblType" runat="server" Text="Type" />
                <asp:TextBox ID="txtType" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtType" ErrorMessage="Enter Type" Text="*" />
                <asp:Label ID="lblEmail" runat="server" Text="Email" />
                <asp:TextBox ID="txtEmail" runat="server" />
                <asp:Label ID="Branch" runat="server" Text="Branch" />
                <asp:DropDownList ID="ddlBranch" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="ddlBranch" ErrorMessage="Select Branch" Text="*" />
                <asp:Label ID="lblArea" runat="server" Text="Area" />
                <asp:DropDownList ID="ddlArea" runat="server" />
                <asp:RequiredFieldValidator ID="ReqArea" runat="server" ControlToValidate="ddlArea" ErrorMessage="Select Area" Text="*" />
                <asp:Button ID="btnAdd" runat="server" Text="Add" />
            </asp:Panel>
        </div>
    </form>
</body>
</html>
