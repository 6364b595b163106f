<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AssetDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblAssetDetails" runat="server" Text="Asset Details" />
        <asp:Label ID="lblAssetName" runat="server" Text="Asset Name" /> <asp:TextBox ID="txtAssetName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtAssetName" ErrorMessage="Enter Asset Name" />
        <asp:Label ID="lblAssetNo" runat="server" Text="Asset No" /> <asp:TextBox ID="txtAssetNo" runat="server" />
        <asp:Label ID="lblAssetAlias" runat="server" Text="Asset Alias" /> <asp:TextBox ID="txtAssetAlias" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtAssetAlias" ErrorMessage="Enter Asset Alias" />
        <asp:Label ID="lblAssetModelNo" runat="server" Text="Model No" /> <asp:TextBox ID="txtAssetModelNo" runat="server" />
        <asp:Label ID="lblAssetType" runat="server" Text="Asset Type" />
        <asp:DropDownList ID="ddlAssetType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAssetType_SelectedIndexChanged" />
        <asp:LinkButton ID="lbtnClassification" runat="server" Text="Classification" Visible="false" OnClick="lbtnClassification_Click" />
        <asp:Button ID="ConfirmButton" runat="server" Text="Confirm" CausesValidation="false" />
        <asp:Label ID="lblAssetSerialNo" runat="server" Text="Serial No" /> <asp:TextBox ID="txtAssetSerialNo" runat="server" />
        <asp:Label ID="lblAssetManufacturer" runat="server" Text="Manufacturer" /> <asp:DropDownList ID="ddlAssetManufacturer" runat="server" />
        <asp:Label ID="lblAssetBarCode" runat="server" Text="Bar Code" /> <asp:TextBox ID="txtAssetBarCode" runat="server" />
        <asp:Label ID="lblAssetOwnerShip" runat="server" Text="Ownership" />
        <asp:DropDownList ID="ddlAssetOwnerShip" runat="server" OnSelectedIndexChanged="ddlAssetOwnerShip_SelectedIndexChanged" />
        <asp:Label ID="lblAssetStatus" runat="server" Text="Status" /> <asp:DropDownList ID="ddlAssetStatus" runat="server" />
        <asp:Label ID="lblAssetLifeSpan" runat="server" Text="Life Span" /> <asp:TextBox ID="txtAssetLifeSpan" runat="server" />
        <asp:Label ID="lblDepreciationType" runat="server" Text="Depreciation Type" /> <asp:DropDownList ID="ddlDepreciationType" runat="server" />
        <asp:CheckBox ID="chkIsActive" runat="server" Text="Active" />
        <asp:Label ID="lblDepreciationValue" runat="server" Text="Depreciation Value" /> <asp:TextBox ID="txtDepreciationValue" runat="server" />
        <asp:Label ID="lblTransaction" runat="server" Text="Purchase" />
        <asp:Label ID="lblVendor" runat="server" Text="Vendor" /> <asp:DropDownList ID="ddlVendor" runat="server" />
        <asp:Label ID="lblPurchasedDate" runat="server" Text="Purchased Date" /> <asp:TextBox ID="txtPurchasedDate" runat="server" />
        <asp:CalendarExtender ID="CE1" runat="server" TargetControlID="txtPurchasedDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblInvoiceNo" runat="server" Text="Invoice No" /> <asp:TextBox ID="txtInvoiceNo" runat="server" />
        <asp:Label ID="lblPurchasedValue" runat="server" Text="Purchased Value" /> <asp:TextBox ID="txtPurchasedValue" runat="server" />
        <asp:Label ID="lblPurchasedLocation" runat="server" Text="Purchased Location" /> <asp:TextBox ID="txtPurchasedLocation" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" CausesValidation="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:Image ID="imgQRcode" runat="server" Visible="false" />
        <asp:Button ID="btnFormName" runat="server" Visible="false" />
        <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
