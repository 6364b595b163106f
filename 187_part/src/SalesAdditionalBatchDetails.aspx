<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAdditionalBatchDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Additional Batch Details</title>
</head>
<body>
    <form id="form1" runat="server">
        Voucher <asp:Label ID="lblVoucherName" runat="server" />
        Distributor <asp:Label ID="lblDistributorName" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Item Code">
                    <ItemTemplate>
                        <asp:HiddenField ID="hdfVoucherNumber" runat="server" Value='<%# Eval("VoucherNumber") %>' />
                        <asp:Label ID="lblItemCode" runat="server" Text='<%# Eval("Code") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Item Name">
                    <ItemTemplate><asp:Label ID="lblName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Sale Quantity">
                    <ItemTemplate><asp:Label ID="lblSaleQuantity" runat="server" Text='<%# Eval("SaleQuantity") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Batch Number">
                    <ItemTemplate>
                        <asp:TextBox ID="txtBatchNumber" runat="server" Text='<%# Eval("BatchNumber") %>' />
                        <asp:RequiredFieldValidator ID="rfvBatchNumber" runat="server" ControlToValidate="txtBatchNumber" Text="*" EnableClientScript="false" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSaveBatchAdditionalDetails" runat="server" Text="Save" OnClick="btnSaveBatchAdditionalDetails_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
    </form>
</body>
</html>
