<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorReOrderLevel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Re-Order Level</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" Visible="false" />
        <asp:DropDownList ID="ddlDistributor" runat="server" Visible="false" />
        <asp:DropDownList ID="ddlFinYear" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Button ID="btnOk" runat="server" Text="Ok" OnClick="btnOk_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblSaveMessage" runat="server" />
        <asp:DataGrid ID="dgDistItemOpeningStock" runat="server" AutoGenerateColumns="false" Visible="false" OnItemDataBound="dgDistItemOpeningStock_ItemDataBound">
            <Columns>
                <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:TextBox ID="txtID" runat="server" Text='<%# Eval("ID") %>' ReadOnly="true" /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="item" HeaderText="Item" />
                <asp:TemplateColumn HeaderText="Stock Norm"><ItemTemplate><asp:TextBox ID="txtStockNorm" runat="server" Text='<%# Eval("StockNorm") %>' /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:DataGrid ID="dgDistOrItem" runat="server" AutoGenerateColumns="false" Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:TextBox ID="txtID" runat="server" Text='<%# Eval("ID") %>' ReadOnly="true" /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="Name" HeaderText="Name" />
                <asp:TemplateColumn HeaderText="Stock Norm"><ItemTemplate><asp:TextBox ID="txtStockNorm" runat="server" Text='<%# Eval("StockNorm") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Select"><ItemTemplate><asp:CheckBox ID="chkStockNorm" runat="server" /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
