<%@ Page Language="C#" AutoEventWireup="true" Inherits="DispatchOrderProducts" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dispatch Order Products</title>
</head>
<body>
    <form id="Form1" runat="server">
        Order No <asp:Label ID="lblOrderNo" runat="server" />
        Order Date <asp:Label ID="lblOrderDate" runat="server" />
        Sub Dealer <asp:Label ID="lblSubDelearName" runat="server" />
        Invoice No <asp:TextBox ID="txtInvoiceNo" runat="server" />
        Invoice Date <asp:TextBox ID="txtInvoiceDate" runat="server" />
        <asp:GridView ID="gvProductDetails" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Product">
                    <ItemTemplate>
                        <asp:HiddenField ID="hfprodId" runat="server" Value='<%# Eval("ProductId") %>' />
                        <%# Eval("Product") %>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="OrderQuantity" HeaderText="Order Quantity" />
                <asp:BoundField DataField="Rate" HeaderText="Rate" />
                <asp:TemplateField HeaderText="Dispatch Quantity">
                    <ItemTemplate><asp:TextBox ID="DispatchQuantity" runat="server" Text='<%# Eval("SmallDispatchQuantity") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Dispatch Rate">
                    <ItemTemplate><asp:TextBox ID="DispatchRate" runat="server" Text='<%# Eval("DispatchRate") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
