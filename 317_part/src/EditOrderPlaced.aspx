<%@ Page Language="C#" AutoEventWireup="false" Inherits="EditOrderPlaced" %>
<!DOCTYPE html>
<html>
<head>
    <title>Edit Order Placed</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" /> <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="Date" /> <asp:TextBox ID="txtDate" runat="server" />
        <asp:Label ID="lblRemark" runat="server" Text="Remarks" /> <asp:TextBox ID="txtRemark" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Label ID="lblItem" runat="server" Text="Item" /> <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Label ID="lblCases" runat="server" Text="Cases" /> <asp:TextBox ID="txtCases" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:GridView ID="dgDetail" runat="server" AutoGenerateColumns="false" OnRowDataBound="dgDetail_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ItemName" HeaderText="Item" />
                <asp:BoundField DataField="Cases" HeaderText="Cases" />
                <asp:TemplateField HeaderText="Placed">
                    <ItemTemplate>
                        <asp:TextBox ID="txtPlacedCase" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ItemId" HeaderText="Item Id" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
