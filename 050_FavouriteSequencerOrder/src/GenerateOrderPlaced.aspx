<%@ Page Language="C#" AutoEventWireup="false" Inherits="GenerateOrderPlaced" %>
<!DOCTYPE html>
<html>
<head>
    <title>Generate Order Placed</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <%-- Paging on from the start: Page_Load turns it on (the RowCount setting) after binding, and a grid rebuilt on postback with a paging it was not bound with loses its template cells under Mono. --%>
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20">
            <Columns>
                <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="ChkOrder" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="date" HeaderText="Date" />
                <asp:BoundColumn DataField="distributor" HeaderText="Distributor" />
                <asp:BoundColumn DataField="item" HeaderText="Item" />
                <asp:BoundColumn DataField="recvqty" HeaderText="Received" />
                <asp:BoundColumn DataField="placedqty" HeaderText="Unplaced" />
                <asp:TemplateColumn HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="txtRecvQty" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Distillery"><ItemTemplate><asp:DropDownList ID="Distillery" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Placement Date"><ItemTemplate><asp:TextBox ID="txtPlDate" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="distilleryid" HeaderText="Distillery Id" />
                <asp:BoundColumn DataField="id" HeaderText="Order" />
                <asp:BoundColumn DataField="itemid" HeaderText="Item Id" />
                <asp:TemplateColumn HeaderText="Remarks"><ItemTemplate><asp:TextBox ID="txtRemarks" runat="server" /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnAdd" runat="server" Text="Place Orders" />
    </form>
</body>
</html>
