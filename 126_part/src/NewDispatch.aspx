<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewDispatch" %>
<!DOCTYPE html>
<html>
<head><title>New Dispatch</title></head>
<body>
    <form id="Form1" runat="server">
        Distillery <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundColumn DataField="orderid" HeaderText="Order" />
                <asp:BoundColumn DataField="distillery" HeaderText="Distillery" />
                <asp:BoundColumn DataField="distributor" HeaderText="Distributor" />
                <asp:BoundColumn DataField="date" HeaderText="Date" />
                <asp:BoundColumn DataField="remarks" HeaderText="Remarks" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
