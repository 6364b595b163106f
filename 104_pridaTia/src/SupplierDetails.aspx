<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.SupplierDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Supplier Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        Name <asp:TextBox ID="txtName" runat="server" />
        Address <asp:TextBox ID="txtAddress" runat="server" TextMode="MultiLine" />
        Pin <asp:TextBox ID="txtPin" runat="server" />
        Phone <asp:TextBox ID="txtPhone" runat="server" />
        Fax <asp:TextBox ID="txtFax" runat="server" />
        Login <asp:TextBox ID="txtLogin" runat="server" />
        Password <asp:TextBox ID="txtPassword" runat="server" />
        Email <asp:TextBox ID="txtEmail" runat="server" />
        Contact Person <asp:TextBox ID="txtContactPerson" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        ERP Code <asp:TextBox ID="txtERPCode" runat="server" />
        GST Number <asp:TextBox ID="txtGSTNumber" runat="server" />
        <asp:CheckBox ID="chkTransfer" runat="server" Text="Transfer" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Button ID="btnAddBranch" runat="server" Text="Add" Enabled="false" />
        <asp:Label ID="lblSupplierGroup" runat="server" Text="Supplier Group :" />
        <asp:DropDownList ID="ddlSupplierGroup" runat="server" />
        <asp:Button ID="btnAddSupplierGroup" runat="server" Text="Add" Enabled="false" />
        <asp:Label ID="lblSupplierType" runat="server" Text="Supplier Type :" />
        <asp:DropDownList ID="ddlSupplierType" runat="server" />
        <asp:Button ID="btnAddSupplierType" runat="server" Text="Add" Enabled="false" />
        <asp:Label ID="lblSupplierClass" runat="server" Text="Supplier Class :" />
        <asp:DropDownList ID="ddlSupplierClass" runat="server" />
        <asp:Button ID="btnAddSupplierClass" runat="server" Text="Add" Enabled="false" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnAddArea" runat="server" Text="Add" Enabled="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
