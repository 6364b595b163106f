<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeDetailsBRINELIN" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Details</title>
    <script type="text/javascript">
        function checklic() {
            var boxes = document.getElementById('chkLicenceType').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = document.getElementById('chkAllLICType').checked;
        }
        function OnTreeClick(evt) {
            var src = evt.target || evt.srcElement;
            if (src.type != 'checkbox') return;
            var table = src; while (table && table.tagName != 'TABLE') table = table.parentNode;
            var children = table && table.nextElementSibling;
            if (children && children.tagName != 'TABLE') { var boxes = children.getElementsByTagName('input'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = src.checked; }
        }
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
        function openSlab() { window.open('SchemeSlab.aspx?schemeId=' + document.getElementById('hfSchemeid').value + '&disType=&id=', 'Slab', 'width=600,height=500'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:HiddenField ID="hfSchemeid" runat="server" />
        <asp:HiddenField ID="hfEdit" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Panel ID="pnlSchemeMaster" runat="server">
            Name: <asp:TextBox ID="txtName" runat="server" />
            From Date: <asp:TextBox ID="lblFromDt" runat="server" />
            To Date: <asp:TextBox ID="lblToDt" runat="server" />
            Area: <asp:TextBox ID="txtAreaName" runat="server" />
            <asp:TextBox ID="txtAreaID" runat="server" />
            <asp:Button ID="btnLstArea" runat="server" Text="..." OnClick="btnLstArea_Click" />
            <asp:Button ID="Button1" runat="server" Text="Area" OnClick="Button1_Click" />
            <asp:TreeView ID="tvArea" runat="server" OnTreeNodePopulate="tvArea_TreeNodePopulate" />
            <asp:CheckBox ID="chkGroupApplicability" runat="server" Text="Group Applicable" />
        </asp:Panel>
        <asp:Panel ID="pnlSchemeDetails" runat="server">
            <asp:Label ID="lblLicType" runat="server" />
            <asp:CheckBox ID="chkAllLICType" runat="server" />
            <asp:CheckBoxList ID="chkLicenceType" runat="server" OnSelectedIndexChanged="chkLicenceType_SelectedIndexChanged" />
            <asp:Label ID="lblItem" runat="server" />
            <asp:TreeView ID="tvBrand" runat="server" ShowCheckBoxes="All" />
            <asp:Button ID="btnAddRate" runat="server" Text="Generation Rate" OnClick="btnAddRate_Click" />
            <asp:Label ID="lblCustomer" runat="server" />
            <asp:TextBox ID="txtCustomerName" runat="server" />
            <asp:TextBoxWatermarkExtender ID="twmName" runat="server" TargetControlID="txtCustomerName" />
            <asp:AutoCompleteExtender ID="aceCustomerName" runat="server" TargetControlID="txtCustomerName" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" OnClientItemSelected="CustomerSelected" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
            <asp:Button ID="btnAddCustomer" runat="server" Text="Add" OnClick="btnAddCustomer_Click" />
            <asp:ListBox ID="lstCustomer" runat="server" />
            <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
        </asp:Panel>
        <asp:Button ID="btnGetSlab" runat="server" Text="Save" OnClientClick="return false;" />
        <asp:ModalPopupExtender ID="ModalPopupExtender1" runat="server" TargetControlID="btnGetSlab" PopupControlID="pnlSlab" />
        <asp:Panel ID="pnlSlab" runat="server">
            Lifting Quantity: <asp:TextBox ID="txtLiftQty" runat="server" />
            <asp:Label ID="lblFreeItem" runat="server" />: <asp:DropDownList ID="cmbFreeItem" runat="server" />
            Free Quantity: <asp:TextBox ID="txtFreeQty" runat="server" />
            Discount Type: <asp:DropDownList ID="ddlDisType" runat="server"><asp:ListItem Value="">Select</asp:ListItem><asp:ListItem Value="P">Percentage</asp:ListItem><asp:ListItem Value="A">Amount</asp:ListItem></asp:DropDownList>
            <asp:Button ID="btnAdd" runat="server" Text="Save" OnClick="btnAdd_Click" />
        </asp:Panel>
        <asp:Button ID="btnEditScheme" runat="server" Text="Edit" Visible="false" OnClick="btnEditScheme_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Visible="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDeleteWhole" runat="server" Text="Delete" Enabled="false" OnClick="btnDeleteWhole_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete Scheme" Visible="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
        <asp:Label ID="lblHeading" runat="server" Text="Slabs" />
        <asp:UpdatePanel ID="uplSchemeSlan" runat="server">
            <ContentTemplate>
                <input type="button" id="btnAddSlab" runat="server" value="Add Slab" disabled="disabled" onclick="openSlab();" />
                <asp:Button ID="Button2" runat="server" Text="Refresh" OnClick="Button2_Click" />
                <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSchemeSlabs" OnCommand="dgLeftNav_Command" />
                <asp:DataGrid ID="dgSchemeSlabs" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" PagerStyle-Visible="false"
                    OnItemDataBound="dgSchemeSlabs_ItemDataBound" OnPageIndexChanged="dgSchemeSlabs_PageIndexChanged" OnSelectedIndexChanged="dgSchemeSlabs_SelectedIndexChanged">
                    <Columns>
                        <asp:ButtonColumn CommandName="Select" Text="Select" />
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
