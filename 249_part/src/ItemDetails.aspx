<%@ Page Language="C#" AutoEventWireup="false" Inherits="ItemDetails" %>
<!DOCTYPE html>
<html>
<head><title>Item Details</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblName" runat="server" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txtName" ErrorMessage="txtName is required" Display="None" />
        <asp:Label ID="lblAlias" runat="server" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator10" runat="server" ControlToValidate="txtAlias" ErrorMessage="txtAlias is required" Display="None" />
        <asp:Label ID="lblVolume" runat="server" />
        <asp:TextBox ID="txtVolume" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator9" runat="server" ControlToValidate="txtVolume" ErrorMessage="txtVolume is required" Display="None" />
        <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtVolume" Operator="DataTypeCheck" Type="Double" ErrorMessage="txtVolume must be a number" Display="None" />
        <asp:Panel ID="PanelRateApplicable" runat="server" Visible="false">
        <asp:Label ID="Label2" runat="server" />
        <asp:RadioButton ID="rdBtnUnit" runat="server" GroupName="Rate" />
        <asp:RadioButton ID="rdBtnGram" runat="server" GroupName="Rate" />
        </asp:Panel>
        <asp:Label ID="lblBotPCase" runat="server" />
        <asp:TextBox ID="txtBPCase" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtBPCase" ErrorMessage="txtBPCase is required" Display="None" />
        <asp:CompareValidator ID="CompareValidator2" runat="server" ControlToValidate="txtBPCase" Operator="DataTypeCheck" Type="Double" ErrorMessage="txtBPCase must be a number" Display="None" />
        <asp:Label ID="Label1" runat="server" />
        <asp:TextBox ID="txtshcemeBPC" runat="server" />
        <asp:RequiredFieldValidator ID="Requiredfieldvalidator11" runat="server" ControlToValidate="txtshcemeBPC" ErrorMessage="txtshcemeBPC is required" Display="None" />
        <asp:CompareValidator ID="Comparevalidator3" runat="server" ControlToValidate="txtshcemeBPC" Operator="DataTypeCheck" Type="Double" ErrorMessage="txtshcemeBPC must be a number" Display="None" />
        <table id="tblBPC" runat="server"><tr><td></td></tr></table>
        <asp:Label ID="Label4" runat="server" />
        <asp:TextBox ID="txtReportingQuantity" runat="server" />
        <asp:Label ID="lblMRP" runat="server" />
        <asp:TextBox ID="txtMRP" runat="server" />
        <asp:Label ID="Label3" runat="server" />
        <asp:TextBox ID="txtBarcode" runat="server" />
        <asp:Label ID="lblErpCode" runat="server" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Label ID="lblPriceToStockiest" runat="server" />
        <asp:TextBox ID="txtPriceToStockiest" runat="server" />
        <asp:Label ID="lblPriceToRetailer" runat="server" />
        <asp:TextBox ID="txtPriceToRetailer" runat="server" />
        <asp:Label ID="Label5" runat="server" />
        <asp:TextBox ID="txtRate" runat="server" />
        <asp:Label ID="Label6" runat="server" />
        <asp:TextBox ID="txtWeight" runat="server" />
        <asp:Label ID="lblStockNorm" runat="server" />
        <asp:TextBox ID="txtStockNorm" runat="server" />
        <asp:Label ID="lblReOrderLevel" runat="server" />
        <asp:TextBox ID="txtReOrderLevel" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddBrand" runat="server" Enabled="false" Text="AddBrand" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvBrand" runat="server" ControlToValidate="ddlBrand" ErrorMessage="ddlBrand is required" Display="None" />
        <asp:Label ID="lblItemType" runat="server" />
        <asp:DropDownList ID="ddlItemType" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddItemType" runat="server" Enabled="false" Text="AddItemType" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvItemType" runat="server" ControlToValidate="ddlItemType" ErrorMessage="ddlItemType is required" Display="None" />
        <asp:Label ID="lblFlavour" runat="server" />
        <asp:DropDownList ID="ddlFlavour" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddFlavor" runat="server" Enabled="false" Text="AddFlavor" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvFlavour" runat="server" ControlToValidate="ddlFlavour" ErrorMessage="ddlFlavour is required" Display="None" />
        <asp:Label ID="lblItemSize" runat="server" />
        <asp:DropDownList ID="ddlItemSize" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddItemSize" runat="server" Enabled="false" Text="AddItemSize" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvItemSize" runat="server" ControlToValidate="ddlItemSize" ErrorMessage="ddlItemSize is required" Display="None" />
        <asp:Label ID="lblItemClass" runat="server" />
        <asp:DropDownList ID="ddlItemClass" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddItemClass" runat="server" Enabled="false" Text="AddItemClass" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvItemClass" runat="server" ControlToValidate="ddlItemClass" ErrorMessage="ddlItemClass is required" Display="None" />
        <asp:Label ID="lblItemGroup" runat="server" />
        <asp:DropDownList ID="ddlItemGroup" runat="server" AutoPostBack="true" />
        <asp:Button ID="btnAddItemGroup" runat="server" Enabled="false" Text="AddItemGroup" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvItemGroup" runat="server" ControlToValidate="ddlItemGroup" ErrorMessage="ddlItemGroup is required" Display="None" />
        <asp:Label ID="lblReportingUOM" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Label ID="lblItemSubGroup" runat="server" />
        <asp:DropDownList ID="ddlItemSubGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlItemSubGroup_SelectedIndexChanged" />
        <asp:Button ID="btnAddItemSubGroup" runat="server" Enabled="false" Text="AddItemSubGroup" OnClick="btnAddItemSubGroup_Click" CausesValidation="false" />
        <asp:RequiredFieldValidator ID="rfvItemSubGroup" runat="server" ControlToValidate="ddlItemSubGroup" ErrorMessage="ddlItemSubGroup is required" Display="None" />
        <asp:Label ID="Label7" runat="server" />
        <asp:TextBox ID="txtNetRate" runat="server" />
        <asp:Label ID="lblItemSubGroup0" runat="server" />
        <asp:DropDownList ID="ddlCompany" runat="server" />
        <asp:CheckBox ID="chkActive" runat="server" />
        <asp:CheckBox ID="chkDashboard" runat="server" />
        <asp:CheckBox ID="chkRelevance" runat="server" />
        <asp:Label ID="ERRLABEL" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Enabled="false" Text="Update" />
        <asp:Button ID="btnFormName" runat="server" Text="FormName" CausesValidation="false" />
        <asp:Button ID="btnDelete" runat="server" Enabled="false" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <table id="tblItemMaster" runat="server"><tr><td></td></tr></table>
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
