<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAreaSplit" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Split</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="Label3" runat="server" Text="Base Area" />
            <asp:DropDownList ID="ddlLowestArea" runat="server" />
            <asp:Button ID="btnNext" runat="server" Text="Next" CausesValidation="false" />
            <asp:Button ID="btnBack" runat="server" Text="Back" CausesValidation="false" />
        </asp:Panel>
        <div id="pnlArea" runat="server">
            <asp:Label ID="Label1" runat="server" Text="Name" />
            <asp:TextBox ID="txtName" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
            <asp:Label ID="Label2" runat="server" Text="Alias" />
            <asp:TextBox ID="txtAlias" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter the alias" />
            <asp:Button ID="btnAdd" runat="server" Text="Add" />
            <asp:Button ID="btnNext1" runat="server" Text="Next" CausesValidation="false" />
        </div>
    </form>
</body>
</html>
