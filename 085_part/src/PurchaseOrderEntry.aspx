<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderEntry" %>
<!DOCTYPE html>
<html>
<head>
    <title>Purchase Order Entry</title>
</head>
<body>
    <form id="form1" runat="server">
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDistributorValue" runat="server" />
        Billing To <asp:Label ID="lblBillingTo" runat="server" />
        Shipping To <asp:DropDownList ID="ddlShippingTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlShippingTo_SelectedIndexChanged" />
        Order Date <asp:Label ID="lblOrderDate" runat="server" />
        <asp:Label ID="OrderNo" runat="server" Text="Order No-" /><asp:Label ID="lblOrderNo" runat="server" />
        <asp:Label ID="EditedDate" runat="server" Text="Edited Date-" /><asp:Label ID="lblEditDate" runat="server" />
        <asp:Label ID="ApprovedDate" runat="server" Text="Approved Date-" /><asp:Label ID="lblApprovedDate" runat="server" />
        <asp:Label ID="ApprovedBy" runat="server" Text="Approved By-" /><asp:Label ID="lblApprovedBy" runat="server" />
        <asp:GridView ID="grdLeft" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdLeft_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Item">
                    <ItemTemplate>
                        <asp:HiddenField ID="lblModelId" runat="server" Value='<%# Eval("ModelId") %>' />
                        <asp:HiddenField ID="lblPurchaseOrderDetailsId" runat="server" Value='<%# Eval("PurchaseOrderDetailsId") %>' />
                        <%# Eval("Model") %>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="CP"><ItemTemplate><asp:Label ID="lblCP" runat="server" Text='<%# Eval("CP") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="TxtOrderQuantity" runat="server" Text='<%# Eval("OrderQuantity") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Value"><ItemTemplate><asp:Label ID="lblValue" runat="server" Text='<%# Eval("Value") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="grdRight" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdRight_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Item">
                    <ItemTemplate>
                        <asp:HiddenField ID="lblModelId" runat="server" Value='<%# Eval("ModelId") %>' />
                        <asp:HiddenField ID="lblPurchaseOrderDetailsId" runat="server" Value='<%# Eval("PurchaseOrderDetailsId") %>' />
                        <%# Eval("Model") %>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="CP"><ItemTemplate><asp:Label ID="lblCP" runat="server" Text='<%# Eval("CP") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="TxtOrderQuantity" runat="server" Text='<%# Eval("OrderQuantity") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Value"><ItemTemplate><asp:Label ID="lblValue" runat="server" Text='<%# Eval("Value") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        Order Value <asp:Label ID="lblOrderValue" runat="server" />
        <asp:Label ID="lblSchemeName" runat="server" /><asp:Label ID="lblFromDate" runat="server" /><asp:Label ID="lblToDate" runat="server" />
        <asp:Label ID="lblRemark" runat="server" Text="Remark" /><asp:TextBox ID="txtRemark" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Button ID="BtnSubmitOrder" runat="server" Text="Submit Order" OnClick="BtnSubmitOrder_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="BtnBack" runat="server" Text="Back" OnClick="BtnBack_Click" />
    </form>
</body>
</html>
