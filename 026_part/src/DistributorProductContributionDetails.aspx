<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorProductContributionDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Product Contribution</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblBrand" runat="server" />
        <asp:TextBox ID="txtBrandPer" runat="server" />
        <asp:DataGrid ID="dgItemList" runat="server" AutoGenerateColumns="false" DataKeyField="ItemId">
            <Columns>
                <asp:BoundColumn DataField="ITEM" />
                <asp:TemplateColumn HeaderText="Contribution">
                    <ItemTemplate><asp:TextBox ID="txtItemRate" runat="server" Text='<%# Eval("ITEMRATE") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
