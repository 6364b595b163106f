<%@ Page Language="C#" AutoEventWireup="true" Inherits="_DistributorItemContribution" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Item Contribution</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" /> <asp:DropDownList ID="ddlBranch" runat="server" />
        Month-Year <asp:DropDownList ID="ddlMonthYear" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" ForeColor="Red" />
        <asp:DataGrid ID="dgBrandQty" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="name" HeaderText="Brand" />
                <asp:TemplateColumn HeaderText="Quantity">
                    <ItemTemplate><asp:TextBox ID="txtQTY" runat="server" Text='<%# Eval("qty") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
    </form>
</body>
</html>
