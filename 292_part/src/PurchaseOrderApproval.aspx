<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderApproval" %>
<!DOCTYPE html>
<html>
<head><title>Purchase Order Approval</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:HiddenField ID="hfDistributorId" runat="server" />
        <asp:Label ID="lblDistributorValue" runat="server" />
        <asp:HiddenField ID="hfPriceListId" runat="server" />
        <asp:HiddenField ID="lblSchemeId" runat="server" />
        <asp:Label ID="SchemeName" runat="server" Text="Scheme" />
        <asp:Label ID="lblSchemeName" runat="server" />
        <asp:Label ID="lblImageScheme" runat="server" Text="Scheme Documents" />
        <asp:ImageButton ID="ImageScheme" runat="server" AlternateText="Scheme Documents" OnClick="ImageScheme_Click" />
        <asp:Label ID="lblImagePriceList" runat="server" Text="Price List Documents" />
        <asp:ImageButton ID="ImagePriceList" runat="server" AlternateText="Price List Documents" OnClick="ImagePriceList_Click" />
        <asp:Label ID="FromDate" runat="server" Text="From Date" />
        <asp:Label ID="lblFromDate" runat="server" />
        <asp:Label ID="ToDate" runat="server" Text="To Date" />
        <asp:Label ID="lblToDate" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="OrderDate" runat="server" Text="Order Date-" />
            <asp:Label ID="lblOrderDate" runat="server" />
            <asp:Label ID="OrderNo" runat="server" Text="Order No-" />
            <asp:Label ID="lblOrderNo" runat="server" />
            <asp:Label ID="EditedDate" runat="server" Text="Edited Date-" />
            <asp:Label ID="lblEditDate" runat="server" />
            <asp:Label ID="ApprovedDate" runat="server" Text="Approved Date-" />
            <asp:Label ID="lblApprovedDate" runat="server" />
            <asp:Label ID="ApprovedBy" runat="server" Text="Approved By-" />
            <asp:Label ID="lblApprovedBy" runat="server" />
        </asp:Panel>
        <asp:GridView ID="grdLeft" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Model" HeaderText="Item" />
                <asp:BoundField DataField="CP" HeaderText="CP" />
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="TxtOrderQuantity" runat="server" Text='<%# Eval("OrderQuantity") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Value"><ItemTemplate><asp:Label ID="lblValue" runat="server" Text='<%# Eval("Value") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="grdRight" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Model" HeaderText="Item" />
                <asp:BoundField DataField="CP" HeaderText="CP" />
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="TxtOrderQuantity" runat="server" Text='<%# Eval("OrderQuantity") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Value"><ItemTemplate><asp:Label ID="lblValue" runat="server" Text='<%# Eval("Value") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblOrder" runat="server" Text="Order Value" />
        <asp:Label ID="lblOrderValue" runat="server" />
        <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
        <asp:Button ID="BtnApprove" runat="server" Text="Approve" OnClick="BtnApprove_Click" />
        <asp:Button ID="BtnReject" runat="server" Text="Reject" OnClick="BtnReject_Click" />
        <asp:Button ID="BtnBack" runat="server" Text="Back" OnClick="BtnBack_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
