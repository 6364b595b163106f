<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SchemeSlab" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Slab</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:HiddenField ID="hfSchemeid" runat="server" />
        <asp:Label ID="lblSlab" runat="server" Text="Slab :" />
        <asp:Label ID="lblSlabId" runat="server" />
        <asp:Label ID="lblNewslabid" runat="server" Visible="false" />
        <asp:Label ID="lblDiscType" runat="server" Text="Discount Type :" />
        <asp:Label ID="lblType" runat="server" />
        <asp:Label ID="lblLiftQty" runat="server" Text="Lifting Quantity :" />
        <asp:TextBox ID="txtLiftQty" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtLiftQty" ErrorMessage="Enter Lifting Quantity" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txtLiftQty" ValidationExpression="^\d+(\.\d+)?$" ErrorMessage="Enter a number" />
        <asp:Label ID="lblDiscount" runat="server" Text="Discount :" />
        <asp:TextBox ID="txtDiscount" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtDiscount" ValidationExpression="^\d+(\.\d+)?$" ErrorMessage="Enter a number" />
        <asp:Label ID="lblFreeItem" runat="server" />
        <asp:DropDownList ID="cmbFreeItem" runat="server" />
        <asp:Label ID="lblFreeQty" runat="server" Text="Free Quantity :" />
        <asp:TextBox ID="txtFreeQty" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txtFreeQty" ValidationExpression="^\d+(\.\d+)?$" ErrorMessage="Enter a number" />
        <asp:Label ID="SlabName" runat="server" Text="Slab Name :" />
        <asp:TextBox ID="txtSlabName" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator4" runat="server" ControlToValidate="txtSlabName" ValidationExpression="^[^'&quot;<>]*$" ErrorMessage="Quotes and angle brackets are not allowed" />
        <asp:Label ID="lblCashDisType" runat="server" Text="Cash Discount Type :" />
        <asp:DropDownList ID="ddlCashDisType" runat="server">
            <asp:ListItem>1</asp:ListItem>
            <asp:ListItem>2</asp:ListItem>
            <asp:ListItem>3</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblGift" runat="server" Text="Gift :" />
        <asp:DropDownList ID="ddlGift" runat="server" />
        <asp:Label ID="lblGiftQuantity" runat="server" Text="Gift Quantity :" />
        <asp:TextBox ID="txtGiftQuantity" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator5" runat="server" ControlToValidate="txtGiftQuantity" ValidationExpression="^\d+(\.\d+)?$" ErrorMessage="Enter a number" />
        <asp:Label ID="lblContributionPer" runat="server" Text="Contribution Percentage :" />
        <asp:TextBox ID="txtContributionPer" runat="server" />
        <asp:Label ID="lblAdditionalBenefit" runat="server" Text="Additional Benefit :" />
        <asp:TextBox ID="txtAdditionalBenefit" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Save" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
