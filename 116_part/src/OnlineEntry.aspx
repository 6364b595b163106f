<%@ Page Language="C#" AutoEventWireup="true" Inherits="OnlineEntry" %>
<!DOCTYPE html>
<html>
<head>
    <title>Online Entry</title>
    <script type="text/javascript">
        // btnGo asks this when the date is before the latest invoice of the selection: Yes shows the day's sales.
        function Confirm(message) {
            document.getElementById('<%= hdfValue.ClientID %>').value = confirm(message) ? 'Yes' : 'No';
            document.getElementById('<%= btnProcessDaily.ClientID %>').click();
        }
        function CustomerSelected(sender, e) {
            document.getElementById('<%= hdfCustomerid.ClientID %>').value = e.get_value();
        }
        // A customer picked in the grid's row: its hidden field beside the box.
        function GridCustomerSelected(sender, e) {
            document.getElementById(sender.get_element().id.replace('txtCustomerID', 'hdfGridCustomerId')).value = e.get_value();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:RadioButtonList ID="rbSelection" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="rbSelection_SelectedIndexChanged">
            <asp:ListItem Value="0">Distributor Sale</asp:ListItem>
            <asp:ListItem Value="1">Retail Sale</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="lblDist" runat="server" Text="Distributor : " />
        <asp:DropDownList ID="ddlDist" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDist_SelectedIndexChanged" />
        <asp:Label ID="lblNote" runat="server" />
        <asp:Label ID="lblWarning" runat="server" />
        <asp:Panel ID="monthPanel" runat="server">
            Month <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
            Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        </asp:Panel>
        <asp:Panel ID="pnlDaily" runat="server">
            Invoice Date <asp:TextBox ID="txtInvoiceDate" runat="server" AutoPostBack="true" OnTextChanged="txtInvoiceDate_TextChanged" />
        </asp:Panel>
        <asp:HiddenField ID="hdfValue" runat="server" />
        <asp:Button ID="btnProcessDaily" runat="server" Text="Process" Style="display:none" OnClick="btnProcessDaily_Click" />
        <asp:RadioButtonList ID="rbCriteria" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="rbCriteria_SelectedIndexChanged">
            <asp:ListItem Value="0">Party</asp:ListItem>
            <asp:ListItem Value="1">Brand</asp:ListItem>
            <asp:ListItem Value="2">Item</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Panel ID="custPanel" runat="server">
            Customer <asp:TextBox ID="txtCustHistory" runat="server" />
            <asp:AutoCompleteExtender ID="aceCustHistory" runat="server" TargetControlID="txtCustHistory" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
        </asp:Panel>
        <asp:Panel ID="allPanel" runat="server">
            <asp:DropDownList ID="ddlFill" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFill_SelectedIndexChanged" />
        </asp:Panel>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnProcessData" runat="server" Text="Process Data" OnClick="btnProcessData_Click" />
        <asp:Label ID="errLbl" runat="server" ForeColor="Red" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" ShowFooter="true" DataKeyNames="ID" AllowPaging="true"
            OnPageIndexChanging="OnPaging" OnRowEditing="EditCustomer" OnRowCancelingEdit="CancelEdit" OnRowUpdating="UpdateCustomer"
            OnRowDeleting="gdv_RowDeleting" OnRowCommand="gdv_RowCommand" OnRowDataBound="gdv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Customer">
                    <ItemTemplate>
                        <asp:Label ID="lblCustomer" runat="server" Text='<%# Eval("Customer") %>' />
                        <asp:HiddenField ID="hdfGridCustomerId" runat="server" Value='<%# Eval("Customer") %>' />
                    </ItemTemplate>
                    <EditItemTemplate>
                        <asp:TextBox ID="txtCustomerID" runat="server" Text='<%# Eval("Customer") %>' />
                        <asp:AutoCompleteExtender ID="aceCustomerID" runat="server" TargetControlID="txtCustomerID" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="GridCustomerSelected" />
                        <asp:HiddenField ID="hdfGridCustomerId" runat="server" Value='<%# Eval("Customer") %>' />
                    </EditItemTemplate>
                    <FooterTemplate>
                        <asp:TextBox ID="txtCustomerID" runat="server" />
                        <asp:AutoCompleteExtender ID="aceCustomerID" runat="server" TargetControlID="txtCustomerID" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="GridCustomerSelected" />
                        <asp:HiddenField ID="hdfGridCustomerId" runat="server" />
                    </FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Item">
                    <ItemTemplate>
                        <asp:Label ID="lblItem" runat="server" Text='<%# Eval("Item") %>' />
                        <asp:DropDownList ID="cmbItemId" runat="server" Visible="false" DataSource='<%# new object[] { Eval("ItemId") } %>' />
                    </ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="cmbItemId" runat="server" />
                    </EditItemTemplate>
                    <FooterTemplate>
                        <asp:DropDownList ID="cmbItemId" runat="server" />
                    </FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Cases">
                    <ItemTemplate><%# Eval("SaleQuantityC") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtSaleQuantity" runat="server" Text='<%# Eval("SaleQuantityC") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtSaleQuantity" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Units">
                    <ItemTemplate><%# Eval("SaleQuantityB") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtSaleQuantityB" runat="server" Text='<%# Eval("SaleQuantityB") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtSaleQuantityB" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Free Quantity">
                    <ItemTemplate><%# Eval("FreeQuantity") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtFreeQuantity" runat="server" Text='<%# Eval("FreeQuantity") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtFreeQuantity" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Voucher">
                    <%-- The retail sales' rows have no Voucher column. --%>
                    <ItemTemplate><%# ((System.Data.DataRowView)Container.DataItem).Row.Table.Columns.Contains("Voucher") ? Eval("Voucher") : "" %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtVoucherNo" runat="server" Text='<%# ((System.Data.DataRowView)Container.DataItem).Row.Table.Columns.Contains("Voucher") ? Eval("Voucher") : "" %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtVoucherNo" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Chalan Number">
                    <ItemTemplate><%# Eval("ChalanNumber") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtChalanNumber" runat="server" Text='<%# Eval("ChalanNumber") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtChalanNumber" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Chalan Date">
                    <ItemTemplate><%# Eval("ChalanDate") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtChalanDate" runat="server" Text='<%# Eval("ChalanDate") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtChalanDate" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Price To Stockiest">
                    <ItemTemplate><%# Eval("PriceToStockiest") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtPriceToStockiest" runat="server" Text='<%# Eval("PriceToStockiest") %>' /></EditItemTemplate>
                    <FooterTemplate><asp:TextBox ID="txtPriceToStockiest" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" CommandName="Edit" Text="Edit" />
                        <asp:Button ID="btnDelete" runat="server" CommandName="Delete" Text="Delete" />
                    </ItemTemplate>
                    <EditItemTemplate>
                        <asp:Button ID="btnUpdate" runat="server" CommandName="Update" Text="Update" />
                        <asp:Button ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" />
                    </EditItemTemplate>
                    <FooterTemplate>
                        <asp:Button ID="btnInsert" runat="server" CommandName="Insert" Text="Add" />
                    </FooterTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
