<%@ Page Language="C#" AutoEventWireup="false" Inherits="EditDispatch" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Edit Dispatch</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" />
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="Date" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:Label ID="lblRemark" runat="server" Text="Remarks" />
        <asp:TextBox ID="txtRemark" runat="server" />
        <asp:Label ID="lblItem" runat="server" Text="Item" />
        <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Label ID="lblCases" runat="server" Text="Cases" />
        <asp:TextBox ID="txtCases" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:GridView ID="dgDetail" runat="server" AutoGenerateColumns="false" OnRowDataBound="dgDetail_RowDataBound">
            <Columns>
                <asp:BoundField DataField="itemname" HeaderText="Item" />
                <asp:BoundField DataField="cases" HeaderText="Placed" />
                <asp:TemplateField HeaderText="Dispatched">
                    <ItemTemplate><asp:TextBox ID="txtPlacedCase" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="itemid" HeaderText="Item Id" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSave" runat="server" Text="Save" />
    </form>
</body>
</html>
