<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerBrandLink" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Customer Brand Link</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblCustomerList" runat="server" />
        <asp:TextBox ID="txt_customer" runat="server" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_customer" ServicePath="Customer_history.asmx" ServiceMethod="GetCust_name" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_customer" WatermarkText="Type a customer" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblBrandList" runat="server" />
        <asp:DropDownList ID="cmbBrand" runat="server" />
        <asp:Button ID="btnGetList" runat="server" Text="Get List" OnClick="btnGetList_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="divBrand" runat="server" visible="false">
            <asp:GridView ID="grdBrand" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:CheckBox ID="chkboxBrand" runat="server" />
                            <asp:TextBox ID="txtBrand" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="Name" HeaderText="Brand" />
                </Columns>
            </asp:GridView>
        </div>
        <div id="divCustomer" runat="server" visible="false">
            <asp:GridView ID="grdCustomer" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:CheckBox ID="chkboxCustomer" runat="server" />
                            <asp:TextBox ID="txtCustomer" runat="server" Text='<%# Eval("ID") %>' style="display:none" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="NAME" HeaderText="Customer" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Visible="false" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
