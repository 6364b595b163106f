<%@ Page Language="C#" AutoEventWireup="true" Inherits="CompanyDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Company Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias :" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Label ID="lblActive" runat="server" Text="Competitor :" />
        <asp:CheckBox ID="IsCompetitor" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
