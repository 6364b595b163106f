<%@ Page Language="C#" AutoEventWireup="false" Inherits="OrderPlaced" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Order Placed</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        Date <asp:TextBox ID="txtDate" runat="server" />
        Remarks <asp:TextBox ID="txtRemarks" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnAddNew" runat="server" Text="Add New" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgOrder" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgOrder_ItemCommand">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:CheckBox ID="ChkOrder" runat="server" /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Order No">
                    <ItemTemplate><asp:LinkButton ID="lnkOrder" runat="server" CommandName="Edit" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "id") %>' Text='<%# DataBinder.Eval(Container.DataItem, "id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="distillery" HeaderText="Distillery" />
                <asp:BoundColumn DataField="distributor" HeaderText="Distributor" />
                <asp:BoundColumn DataField="placeddate" HeaderText="Placed Date" />
                <asp:BoundColumn DataField="remarks" HeaderText="Remarks" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgOrder" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgOrder" />
    </form>
</body>
</html>
