<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AssetVendorInfo" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Vendor</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Vendor Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Vendor Name" Text="*" />
        <asp:Label ID="lblAlias" runat="server" Text="Vendor Alias" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter Vendor Alias" Text="*" />
        <asp:Label ID="Label1" runat="server" Text="Is Active" />
        <asp:CheckBox ID="chkIsActive" runat="server" />
        <asp:Button ID="btAdd" runat="server" Text="Save" Enabled="false" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
