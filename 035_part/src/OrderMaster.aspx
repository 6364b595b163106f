<%@ Page Language="C#" AutoEventWireup="false" Inherits="OrderMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Order Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" />
        Indent Date <asp:TextBox ID="txtIndentDate" runat="server" />
        Dispatch Date <asp:TextBox ID="txtDispatchDate" runat="server" />
        Contact <asp:TextBox ID="txtContact" runat="server" />
        <asp:DropDownList ID="ddlOption" runat="server">
            <asp:ListItem Value="0">All</asp:ListItem>
            <asp:ListItem Value="1">Pending</asp:ListItem>
            <asp:ListItem Value="2">Placed</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnAddNew" runat="server" Text="Add New" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgOrder" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgOrder_ItemCommand">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:CheckBox ID="ChkOrder" runat="server" /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Order">
                    <ItemTemplate><asp:LinkButton ID="lnkOrder" runat="server" CommandArgument='<%# Eval("orderid") %>' Text='<%# Eval("orderid") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="distributorname" HeaderText="Distributor" />
                <asp:BoundColumn DataField="indentdate" HeaderText="Indent Date" />
                <asp:BoundColumn DataField="dispatchdate" HeaderText="Dispatch Date" />
                <asp:BoundColumn DataField="remarks" HeaderText="Remarks" />
                <asp:BoundColumn DataField="contact" HeaderText="Contact" />
                <asp:BoundColumn DataField="status" HeaderText="Status" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgOrder" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgOrder" />
    </form>
</body>
</html>
