<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewDispatchDetail" %>
<!DOCTYPE html>
<html>
<head><title>New Dispatch Detail</title></head>
<body>
    <form id="Form1" runat="server">
        Date <asp:TextBox ID="txtDate" runat="server" />
        Remark <asp:TextBox ID="txtRemark" runat="server" />
        Item <asp:DropDownList ID="ddlItem" runat="server" />
        Cases <asp:TextBox ID="txtCases" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:GridView ID="gvDetail" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvDetail_RowDataBound">
            <Columns>
                <asp:BoundField DataField="itemname" HeaderText="Item" />
                <asp:BoundField DataField="cases" HeaderText="Cases" />
                <asp:TemplateField HeaderText="Dispatch">
                    <ItemTemplate><asp:TextBox ID="txtPlacedCase" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="itemid" HeaderText="ItemId" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
