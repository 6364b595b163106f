<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.CustomerDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" />
        <asp:Label ID="lblAddress" runat="server" Text="Address :" />
        <asp:TextBox ID="txtAddress" runat="server" TextMode="MultiLine" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txtAddress" />
        <asp:RequiredFieldValidator ID="rfvAddress" runat="server" ControlToValidate="txtAddress" ErrorMessage="Enter Address" />
        <asp:Label ID="lblPin" runat="server" Text="Pin :" />
        <asp:TextBox ID="txtPin" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator4" runat="server" ControlToValidate="txtPin" />
        <asp:RequiredFieldValidator ID="rfvPin" runat="server" ControlToValidate="txtPin" ErrorMessage="Enter Pin" />
        <asp:CompareValidator ID="Comparevalidator3" runat="server" ControlToValidate="txtPin" Operator="DataTypeCheck" Type="Double" ErrorMessage="Pin must be a number" />
        <asp:Label ID="lblPhone" runat="server" Text="Phone :" />
        <asp:TextBox ID="txtPhone" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator8" runat="server" ControlToValidate="txtPhone" />
        <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtPhone" Operator="DataTypeCheck" Type="Double" ErrorMessage="Phone must be a number" />
        <asp:Label ID="lblFax" runat="server" Text="Fax :" />
        <asp:TextBox ID="txtFax" runat="server" />
        <asp:Label ID="lblEmail" runat="server" Text="Email :" />
        <asp:TextBox ID="txtEmail" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtEmail" />
        <asp:Label ID="lblConPer" runat="server" Text="Contact Person :" />
        <asp:TextBox ID="txtContactPerson" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txtContactPerson" />
        <asp:RequiredFieldValidator ID="rfvContactPerson" runat="server" ControlToValidate="txtContactPerson" ErrorMessage="Enter Contact Person" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Button ID="btnAddBranch" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvBranch" runat="server" ControlToValidate="ddlBranch" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:Button ID="btnAddArea" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvArea" runat="server" ControlToValidate="txtAreaName" ErrorMessage="Select Area" />
        <asp:Label ID="lblCustClass" runat="server" />
        <asp:DropDownList ID="ddlCustClass" runat="server" />
        <asp:Button ID="btnAddCustomerClass" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvCustClass" runat="server" ControlToValidate="ddlCustClass" />
        <asp:Label ID="lblCustGrp" runat="server" />
        <asp:DropDownList ID="ddlCustGrp" runat="server" />
        <asp:Button ID="btnAddCustomerGroup" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvCustGroup" runat="server" ControlToValidate="ddlCustGrp" />
        <asp:Label ID="lblCustClass2" runat="server" />
        <asp:DropDownList ID="ddlCustClass2" runat="server" />
        <asp:Button ID="btnAddCustClass2" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvCustClass2" runat="server" ControlToValidate="ddlCustClass2" />
        <asp:Label ID="lblLicType" runat="server" />
        <asp:DropDownList ID="ddlLicType" runat="server" />
        <asp:Button ID="btnAddLicenseType" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvLicType" runat="server" ControlToValidate="ddlLicType" />
        <asp:Label ID="lblLicenceNo" runat="server" />
        <asp:TextBox ID="txtLicNo" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator5" runat="server" ControlToValidate="txtLicNo" />
        <asp:RequiredFieldValidator ID="rfvLicNo" runat="server" ControlToValidate="txtLicNo" ErrorMessage="Enter Licence No" />
        <asp:Label ID="lblOctroiZone" runat="server" />
        <asp:DropDownList ID="ddlOctroiZone" runat="server" />
        <asp:Button ID="btnAddOctroi" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvOctroiZone" runat="server" ControlToValidate="ddlOctroiZone" />
        <asp:Label ID="lblDefaultDist" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="lblSegment" runat="server" />
        <asp:DropDownList ID="ddlSegment" runat="server" />
        <asp:Button ID="btnAddSegment" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvSegment" runat="server" ControlToValidate="ddlSegment" />
        <asp:Label ID="lblSubSegment" runat="server" />
        <asp:DropDownList ID="ddlSubSegment" runat="server" />
        <asp:Button ID="btnAddSubSegment" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvSubSegment" runat="server" ControlToValidate="ddlSubSegment" />
        <asp:Label ID="lblFirmGroup" runat="server" />
        <asp:DropDownList ID="ddlFirmList" runat="server" />
        <asp:Button ID="btnAddGroupFirm" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:Label ID="Label3" runat="server" Text="ERP Code :" />
        <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator7" runat="server" ControlToValidate="txtERPCode" />
        <asp:Label ID="Label2" runat="server" Text="Route :" />
        <asp:DropDownList ID="ddlRoute" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Visit Frequency :" />
        <asp:TextBox ID="txtVisitFrequency" runat="server" />
        <asp:Label ID="Label4" runat="server" Text="GST Number :" />
        <asp:TextBox ID="txtGSTNumber" runat="server" />
        <asp:Label ID="lblMDM" runat="server" />
        <asp:TextBox ID="txtMDMID" runat="server" ReadOnly="true" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" Checked="true" />
        <asp:CheckBox ID="chkConSale" runat="server" Text="On Consignment Sale" />
        <asp:CheckBox ID="chkTransfer" runat="server" Text="Transfer" />
        <asp:CheckBox ID="chkClosed" runat="server" Text="Closed" />
        <asp:RangeValidator ID="RV2" runat="server" ControlToValidate="txtVisitFrequency" Type="Integer" MinimumValue="0" MaximumValue="31" ErrorMessage="Visit Frequency must be 0 to 31" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnFormName" runat="server" Text="" CausesValidation="false" style="display:none" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Button ID="btnAlertDetails" runat="server" Text="Alert Details" CausesValidation="false" OnClick="btnAlertDetails_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
