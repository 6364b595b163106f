<%@ Page Language="C#" AutoEventWireup="true" Inherits="CompanyPurchaseVerification" %>
<!DOCTYPE html>
<html>
<head>
    <title>Company Purchase Verification</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgPurchases" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Verified">
                    <ItemTemplate><asp:CheckBox ID="cbStatus" runat="server" Checked='<%# true.Equals(Eval("STATUS")) %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Voucher Number">
                    <ItemTemplate><asp:Label ID="lblVocNo" runat="server" Text='<%# Eval("VOUCHERNUMBER") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Voucher Date">
                    <ItemTemplate><asp:Label ID="lblVocDate" runat="server" Text='<%# Eval("VOUCHERDATE") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Item Id">
                    <ItemTemplate><asp:Label ID="lblItemID" runat="server" Text='<%# Eval("ITEMID") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="ITEM" HeaderText="Item" />
                <asp:TemplateColumn HeaderText="Quantity">
                    <ItemTemplate><asp:Label ID="lblQty" runat="server" Text='<%# Eval("PURCHASEQUANTITY") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnSave" runat="server" Text="Save" Enabled="false" OnClick="btnSave_Click" />
    </form>
</body>
</html>
