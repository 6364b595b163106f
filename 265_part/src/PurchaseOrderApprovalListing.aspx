<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderApprovalListing" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Purchase Order Approval</title>
</head>
<body>
    <form id="form1" runat="server">
        Order No <asp:TextBox ID="txtOrderNumber" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        Status <asp:DropDownList ID="ddlOrderStatus" runat="server">
            <asp:ListItem Value="0" Text="All" />
            <asp:ListItem Value="1" Text="Pending" />
            <asp:ListItem Value="2" Text="Approved" />
            <asp:ListItem Value="3" Text="Rejected" />
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblSuccessMessage" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgDistributors" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" OnItemDataBound="dgDistributors_ItemDataBound">
            <Columns>
                <asp:BoundColumn DataField="OrderNumber" HeaderText="Order No" />
                <asp:BoundColumn DataField="OrderDate" HeaderText="Order Date" />
                <asp:BoundColumn DataField="DistributorName" HeaderText="Distributor" />
                <asp:BoundColumn DataField="OrderValue" HeaderText="Value" />
                <asp:TemplateColumn HeaderText="Status">
                    <ItemTemplate>
                        <asp:Label ID="lblStatus" runat="server" Text='<%# Eval("Status") %>' />
                        <asp:HiddenField ID="hfNextApprovedId" runat="server" Value='<%# Eval("NextApprovedId") %>' />
                        <asp:HiddenField ID="hfNextApprovedName" runat="server" Value='<%# Eval("NextApprovedName") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Approve" NavigateUrl='<%# "PurchaseOrderApproval.aspx?Command=Edit&OrderNo=" + Eval("OrderNumber") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
