<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.SurgeonDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Surgeon Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" Text="*" />
        <asp:Label ID="lblERPCode" runat="server" Text="ERP Code" />
        <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator2" runat="server" ControlToValidate="txtERPCode" ErrorMessage="Enter ERP Code" Text="*" />
        <asp:Label ID="lblPhone" runat="server" Text="Contact No" />
        <asp:TextBox ID="txtContactNo" runat="server" />
        <asp:CompareValidator ID="Comparevalidator3" runat="server" ControlToValidate="txtContactNo" Operator="DataTypeCheck" Type="Double" ErrorMessage="Enter a number as Contact No" Text="*" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:Button ID="btnAddArea" runat="server" Text="Add Area" Enabled="false" CausesValidation="false" />
        <asp:Label ID="Label1" runat="server" Text="Email Id" />
        <asp:TextBox ID="txtEmailId" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtEmailId" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid Email Id" Text="*" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
