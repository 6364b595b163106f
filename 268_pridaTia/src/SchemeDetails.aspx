<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SchemeDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Details</title>
    <script type="text/javascript">
        function checkBoxes(allId, listId) {
            var boxes = document.getElementById(listId).getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = document.getElementById(allId).checked;
        }
        function checkAllGroup() { checkBoxes('chkAllGroup', 'chkGroup'); }
        function checkDistributor() { checkBoxes('chkAllDistributor', 'chkDistributor'); }
        function checkItems() { checkBoxes('chkAllItemGroup', 'chkItemGroup'); }
        function OnTreeClick(evt) {
            var src = evt.target || evt.srcElement;
            if (src.type != 'checkbox') return;
            var table = src; while (table && table.tagName != 'TABLE') table = table.parentNode;
            var children = table && table.nextElementSibling;
            if (children && children.tagName != 'TABLE') { var boxes = children.getElementsByTagName('input'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = src.checked; }
        }
        function client_OnTreeNodeChecked(evt) { var src = evt.target || evt.srcElement; if (src.type == 'checkbox') __doPostBack('tvItemClassification', ''); }
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
        function openSlab() { window.open('SchemeSlab.aspx?schemeId=' + document.getElementById('hfSchemeid').value + '&disType=&id=', 'Slab', 'width=600,height=500'); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:HiddenField ID="hfEdit" runat="server" />
        <asp:HiddenField ID="hfSchemeid" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btnEditScheme" runat="server" Text="Edit" Visible="false" OnClick="btnEditScheme_Click" />
        <asp:Button ID="btnCopyScheme" runat="server" Text="Copy Scheme" OnClick="btnCopyScheme_Click" />
        <asp:ImageButton ID="btnDownloadTemplate" runat="server" AlternateText="Download Template" OnClick="btnDownloadTemplate_Click" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server"><Header>Scheme</Header><Content></Content></asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane1" runat="server"><Header>Details</Header><Content></Content></asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane4" runat="server"><Header>Slabs</Header><Content></Content></asp:AccordionPane>
            </Panes>
        </asp:Accordion>
        <asp:Panel ID="pnlSchemeMaster" runat="server">
            Parent Scheme: <asp:DropDownList ID="ddlScheme" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlScheme_SelectedIndexChanged" />
            Discount Type: <asp:DropDownList ID="ddlDisType" runat="server"><asp:ListItem Value="">Select</asp:ListItem><asp:ListItem Value="P">Percentage</asp:ListItem><asp:ListItem Value="A">Amount</asp:ListItem></asp:DropDownList>
            Group Scheme: <asp:CheckBox ID="chkGroupScheme" runat="server" />
            Name: <asp:TextBox ID="txtName" runat="server" />
            From Date: <asp:TextBox ID="lblFromDt" runat="server" AutoPostBack="true" OnTextChanged="lblFromDt_TextChanged" />
            To Date: <asp:TextBox ID="lblToDt" runat="server" AutoPostBack="true" OnTextChanged="lblToDt_TextChanged" />
            Group Average: <asp:CheckBox ID="chkAvgGrp" runat="server" />
            Area: <asp:TextBox ID="txtAreaName" runat="server" />
            <asp:TextBox ID="txtAreaID" runat="server" />
            <asp:Button ID="btnLstArea" runat="server" Text="..." OnClick="btnLstArea_Click" />
            <asp:Button ID="Button1" runat="server" Text="Area" OnClick="Button1_Click" />
            <asp:TreeView ID="tvArea" runat="server" OnTreeNodePopulate="tvArea_TreeNodePopulate" />
            Group Applicable: <asp:CheckBox ID="chkGroupApplicability" runat="server" />
            <asp:Button ID="btnAddArea" runat="server" Text="Add Area" OnClick="btnAddArea_Click" />
            <asp:Button ID="btnRemoveArea" runat="server" Text="Remove Area" OnClick="btnRemoveArea_Click" />
            <asp:ListBox ID="lstArea" runat="server" />
            Rounding: <asp:DropDownList ID="ddlSchemeRounding" runat="server"><asp:ListItem Value="0">No Rounding</asp:ListItem><asp:ListItem Value="1">Round Off</asp:ListItem><asp:ListItem Value="2">Round Down</asp:ListItem><asp:ListItem Value="3">Round Up</asp:ListItem></asp:DropDownList>
            Multiple Licences: <asp:CheckBox ID="chkMultiLicence" runat="server" />
            Claim Type: <asp:DropDownList ID="ddlClaimType" runat="server" />
            Exclude Exception: <asp:CheckBox ID="chkExcludeExcpt" runat="server" />
            Remark: <asp:TextBox ID="txtRemark" runat="server" />
            Lifting UOM: <asp:DropDownList ID="ddlLiftingUOM" runat="server" />
            Pro Rata: <asp:CheckBox ID="chkProRata" runat="server" />
            Max Limit Validation: <asp:CheckBox ID="chkMaxLimit" runat="server" />
            Scheme Type: <asp:RadioButtonList ID="rblSchemeType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblSchemeType_SelectedIndexChanged"><asp:ListItem Value="1">Standard</asp:ListItem><asp:ListItem Value="2">Non Standard</asp:ListItem></asp:RadioButtonList>
            Free Quantity UOM: <asp:DropDownList ID="ddlFreeQuantityUOM" runat="server" />
            Slab As Per Distributor: <asp:CheckBox ID="chkSlabAsPerDistributor" runat="server" />
            Scheme Applicable To: <asp:RadioButtonList ID="rblSchemeApplicable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblSchemeApplicable_SelectedIndexChanged"><asp:ListItem Value="1" Selected="True">Distributor</asp:ListItem><asp:ListItem Value="2">Customer</asp:ListItem></asp:RadioButtonList>
            Scheme Beneficiary: <asp:RadioButtonList ID="rblSchemeBeneficiary" runat="server"><asp:ListItem Value="1" Selected="True">Distributor</asp:ListItem><asp:ListItem Value="2">Customer</asp:ListItem></asp:RadioButtonList>
            Additional Rebate: <asp:CheckBox ID="chkAdditionalRebate" runat="server" AutoPostBack="true" OnCheckedChanged="chkAdditionalRebate_CheckedChanged" />
            Scheme On: <asp:RadioButtonList ID="rblSchemeOnVoucherTPDate" runat="server"><asp:ListItem Value="1" Selected="True">Voucher Date</asp:ListItem><asp:ListItem Value="2">TP Date</asp:ListItem></asp:RadioButtonList>
            Include Free Quantity In Lifting: <asp:CheckBox ID="chkIncludeFreeQuantity" runat="server" />
            Invoice Based Scheme: <asp:CheckBox ID="chkIsInvoiceBasedScheme" runat="server" />
        </asp:Panel>
        <asp:Panel ID="pnlSchemeDetails" runat="server">
            <asp:Label ID="lblItem" runat="server" />
            <asp:Label ID="lblItemGroupId" runat="server" Text="Classification" />
            <asp:DropDownList ID="ddlItemGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlItemGroup_SelectedIndexChanged" />
            <asp:RadioButtonList ID="rblAddClassificationType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblAddClassificationType_SelectedIndexChanged"><asp:ListItem Value="0" Selected="True">Parent</asp:ListItem><asp:ListItem Value="1">Child</asp:ListItem></asp:RadioButtonList>
            <asp:CheckBox ID="chkAllItemGroup" runat="server" Text="All" />
            <asp:CheckBoxList ID="chkItemGroup" runat="server" />
            <asp:TreeView ID="tvBrand" runat="server" ShowCheckBoxes="All" />
            <asp:Button ID="btnAddRate" runat="server" Text="Generation Rate" OnClick="btnAddRate_Click" />
            <asp:Button ID="btnAddContributition" runat="server" Text="Contribution Item" OnClick="btnAddContributition_Click" />
            <asp:Button ID="btnAddItemGroupValue" runat="server" Text="Add" OnClick="btnAddItemGroupValue_Click" />
            <asp:Button ID="btnRemoveItemGroupValue" runat="server" Text="Remove" OnClick="btnRemoveItemGroupValue_Click" />
            <asp:ListBox ID="lstItemValue" runat="server" />
            <asp:TreeView ID="tvItemClassification" runat="server" ShowCheckBoxes="All" OnTreeNodeCheckChanged="tvItemClassification_TreeNodeCheckChanged" OnSelectedNodeChanged="tvItemClassification_SelectedNodeChanged" />
            <asp:Label ID="lblCustomer" runat="server" />
            <asp:TextBox ID="txtCustomerName" runat="server" />
            <asp:TextBoxWatermarkExtender ID="twmName" runat="server" TargetControlID="txtCustomerName" />
            <asp:AutoCompleteExtender ID="aceCustomerName" runat="server" TargetControlID="txtCustomerName" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" OnClientItemSelected="CustomerSelected" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
            <asp:Button ID="btnAddCustomer" runat="server" Text="Add" OnClick="btnAddCustomer_Click" />
            <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
            <asp:ListBox ID="lstCustomer" runat="server" />
            <asp:DropDownList ID="ddlGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroup_SelectedIndexChanged" />
            <asp:CheckBox ID="chkAllGroup" runat="server" Text="All" />
            <asp:CheckBoxList ID="chkGroup" runat="server" />
            <asp:TreeView ID="tvCustomerGroup" runat="server" ShowCheckBoxes="All" />
            <asp:Button ID="btnAddGroupValue" runat="server" Text="Add" OnClick="btnAddGroupValue_Click" />
            <asp:Button ID="btnRemoveGroupValue" runat="server" Text="Remove" OnClick="btnRemoveGroupValue_Click" />
            <asp:ListBox ID="lstValue" runat="server" />
            <asp:Label ID="lblDistributor" runat="server" />
            <asp:CheckBox ID="chkAllDistributor" runat="server" />
            <asp:CheckBoxList ID="chkDistributor" runat="server" />
        </asp:Panel>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Save" OnClick="btnAdd_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDeleteWhole" runat="server" Text="Delete" Enabled="false" OnClick="btnDeleteWhole_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
        <asp:UpdatePanel ID="uplSchemeSlan" runat="server">
            <ContentTemplate>
                <input type="button" id="btnAddSlab" runat="server" value="Add Slab" disabled="disabled" onclick="openSlab();" />
                <asp:Button ID="Button2" runat="server" Text="Refresh" OnClick="Button2_Click" />
                <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSchemeSlabs" OnCommand="dgLeftNav_Command" />
                <asp:DataGrid ID="dgSchemeSlabs" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" PagerStyle-Visible="false"
                    OnItemDataBound="dgSchemeSlabs_ItemDataBound" OnItemCommand="dgSchemeSlabs_ItemCommand" OnPageIndexChanged="dgSchemeSlabs_PageIndexChanged" OnSelectedIndexChanged="dgSchemeSlabs_SelectedIndexChanged">
                    <Columns>
                        <asp:TemplateColumn><ItemTemplate><input type="button" id="Button1" runat="server" value="Edit" /><asp:Button ID="btnDelete" runat="server" CommandName="Delete" Text="Delete" /></ItemTemplate></asp:TemplateColumn>
                        <asp:BoundColumn DataField="ID" HeaderText="Slab" />
                        <asp:BoundColumn DataField="LiftingQuantity" HeaderText="Lifting Quantity" />
                        <asp:BoundColumn DataField="FreeItemName" />
                        <asp:BoundColumn DataField="FreeItemQuantity" />
                        <asp:BoundColumn DataField="Discounttype" HeaderText="Discount Type" />
                        <asp:BoundColumn DataField="DiscountRate" HeaderText="Discount Rate" />
                    </Columns>
                </asp:DataGrid>
                <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgSchemeSlabs" OnCommand="dgCenterNav_Command" />
                <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgSchemeSlabs" OnCommand="dgRightNav_Command" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
