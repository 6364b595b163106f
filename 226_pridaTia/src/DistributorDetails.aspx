<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.DistributorDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager3" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" />
        <asp:Label ID="lblAddress" runat="server" Text="Address :" />
        <asp:TextBox ID="txtAddress" runat="server" TextMode="MultiLine" />
        <asp:RequiredFieldValidator ID="rfvAddress" runat="server" ControlToValidate="txtAddress" ErrorMessage="Enter Address" />
        <asp:Label ID="lblPin" runat="server" Text="Pin :" />
        <asp:TextBox ID="txtPin" runat="server" />
        <asp:RequiredFieldValidator ID="rfvPin" runat="server" ControlToValidate="txtPin" ErrorMessage="Enter Pin" />
        <asp:CompareValidator ID="Comparevalidator3" runat="server" ControlToValidate="txtPin" Operator="DataTypeCheck" Type="Double" ErrorMessage="Pin must be a number" />
        <asp:Label ID="lblPhone" runat="server" Text="Phone :" />
        <asp:TextBox ID="txtPhone" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator8" runat="server" ControlToValidate="txtPhone" />
        <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtPhone" Operator="DataTypeCheck" Type="Double" ErrorMessage="Phone must be a number" />
        <asp:Label ID="lblFax" runat="server" Text="Fax :" />
        <asp:TextBox ID="txtFax" runat="server" />
        <asp:CompareValidator ID="Comparevalidator2" runat="server" ControlToValidate="txtFax" Operator="DataTypeCheck" Type="Double" ErrorMessage="Fax must be a number" />
        <asp:Label ID="lblLogin" runat="server" Text="Login :" />
        <asp:TextBox ID="txtLogin" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtLogin" ErrorMessage="Enter Login" />
        <asp:Label ID="lblPassword" runat="server" Text="Password :" />
        <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtPassword" ErrorMessage="Enter Password" />
        <asp:Label ID="lblEmail" runat="server" Text="Email :" />
        <asp:TextBox ID="txtEmail" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid Email" />
        <asp:Label ID="lblConPer" runat="server" Text="Contact Person :" />
        <asp:TextBox ID="txtContactPerson" runat="server" />
        <asp:RequiredFieldValidator ID="rfvCP" runat="server" ControlToValidate="txtContactPerson" ErrorMessage="Enter Contact Person" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Button ID="btnAddBranch" runat="server" Text="Add" Enabled="false" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvBranch" runat="server" ControlToValidate="ddlBranch" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:Button ID="btnAddArea" runat="server" Text="Add" Enabled="false" CausesValidation="false" OnClick="btnAddArea_Click1" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtAreaName" ErrorMessage="Select Area" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias :" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="rfvAlias" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter Alias" />
        <asp:Label ID="Label1" runat="server" Text="ERP Code :" />
        <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator7" runat="server" ControlToValidate="txtERPCode" />
        <asp:RequiredFieldValidator ID="rfvERPCode" runat="server" ControlToValidate="txtERPCode" ErrorMessage="Enter ERP Code" />
        <asp:Label ID="lblDistributorGroup" runat="server" Text="Distributor Group :" />
        <asp:DropDownList ID="ddlDistributorGroup" runat="server" />
        <asp:RequiredFieldValidator ID="rfvDistributorGroup" runat="server" ControlToValidate="ddlDistributorGroup" InitialValue="Select Group" ErrorMessage="Select Distributor Group" />
        <asp:RadioButtonList ID="rbtlUPC" runat="server" RepeatDirection="Horizontal" />
        <asp:Label ID="lblStockNorm" runat="server" Text="Stock Norm :" />
        <asp:TextBox ID="txtStockNorm" runat="server" />
        <asp:RangeValidator ID="rvStockNorm" runat="server" ControlToValidate="txtStockNorm" Type="Integer" MinimumValue="0" MaximumValue="365" ErrorMessage="Stock Norm must be 0 to 365" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" Checked="true" />
        <asp:CheckBox ID="chkClosed" runat="server" Text="Closed" />
        <asp:CheckBox ID="chkTransfer" runat="server" Text="Transfer" />
        <asp:CheckBox ID="chkIsValidated" runat="server" Text="Validated" />
        <asp:Label ID="lblValidatedFromDate" runat="server" Text="Validated From :" />
        <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        <asp:Panel ID="pnlDistAddInfo" runat="server" Visible="false" />
        <asp:Label ID="lblDistributorType" runat="server" Text="Distributor Type :" />
        <asp:DropDownList ID="ddlDistributorType" runat="server" />
        <asp:RequiredFieldValidator ID="rfvlDistributorType" runat="server" ControlToValidate="ddlDistributorType" InitialValue="Select Distributor Type" ErrorMessage="Select Distributor Type" />
        <asp:Panel ID="pnlDistFileTypeSettings" runat="server" Visible="false" />
        <asp:Label ID="Label4" runat="server" Text="GST Number :" />
        <asp:TextBox ID="txtGSTNumber" runat="server" />
        <asp:Label ID="lblDealerReportingErpCode" runat="server" Text="Reporting ERP Code :" />
        <asp:TextBox ID="txtDealerReportingErpCode" runat="server" />
        <asp:Label ID="lblUpdateMessage" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Button ID="btnAlertDetails" runat="server" Text="Alert Details" CausesValidation="false" OnClick="btnAlertDetails_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
