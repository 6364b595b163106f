<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAddNewArea" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Area</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Name is required" EnableClientScript="false" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias :" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtAlias" ErrorMessage="Alias is required" EnableClientScript="false" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code :" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent :" />
        <asp:DropDownList ID="ddlParent" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlParent_SelectedIndexChanged" />
        <asp:Label ID="lblLevel" runat="server" Text="Level :" />
        <asp:Label ID="lblLevelName" runat="server" />
        <asp:DropDownList ID="ddlLevel" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Visible="false" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:LinkButton ID="lnkCustomer" runat="server" Visible="false" OnClick="lnkCustomer_Click" />
        <asp:LinkButton ID="lnkDistributor" runat="server" Visible="false" OnClick="lnkDistributor_Click" />
        <asp:LinkButton ID="lnkUser" runat="server" Visible="false" OnClick="lnkUser_Click" />
        <asp:LinkButton ID="lnkAdmin" runat="server" Text="Admin" Visible="false" OnClick="lnkAdmin_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="dummyButton" runat="server" Text="" CausesValidation="false" />
        <asp:ModalPopupExtender ID="mpShoeDetails" runat="server" TargetControlID="dummyButton" PopupControlID="pnlPopup" />
        <asp:Panel ID="pnlPopup" runat="server">
            <asp:Label ID="lblAreaLinkedHeader" runat="server" />
            <div id="DIV5" runat="server">
                <asp:GridView ID="grdAreaLinkedData" runat="server" />
            </div>
            <asp:Button ID="btnClose" runat="server" Text="Close" CausesValidation="false" />
        </asp:Panel>
    </form>
</body>
</html>
