<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewOrderPlacement" %>
<!DOCTYPE html>
<html>
<head>
    <title>New Order Placement</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundColumn DataField="orderid" HeaderText="Order" />
                <asp:BoundColumn DataField="distributorname" HeaderText="Distributor" />
                <asp:BoundColumn DataField="indentdate" HeaderText="Indent Date" />
                <asp:BoundColumn DataField="dispatchdate" HeaderText="Dispatch Date" />
                <asp:BoundColumn DataField="remarks" HeaderText="Remarks" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
